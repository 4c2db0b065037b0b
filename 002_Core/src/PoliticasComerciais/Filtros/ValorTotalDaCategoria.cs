using Core.Categorias;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.Calculos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    /// <summary>
    /// Filtro avaliado quando o valor do pedido tem a mesma caegoria que as cadastradas no filtro.
    /// </summary>
    public class ValorTotalDaCategoria : Filtro
    {
        /// <summary>
        /// Ids das <see cref="Categoria"/> selecionadas pelo usuário na criação da política
        /// </summary>
        public List<int> Ids { get; }

        /// <summary>
        /// Valor mínimo que a soma dos valores das <see cref="Categoria"/> cadastradas nesse filtro devem atender.
        /// </summary>
        public decimal? Minimo { get; }

        /// <summary>
        /// Valor máximo que a soma dos valores das <see cref="Categoria"/>  cadastradas nesse filtro devem atender.
        /// </summary>
        public decimal? Maximo { get; }

        /// <summary>
        /// Selected category ids plus all their descendants, so items in subcategories count toward
        /// the total.
        /// </summary>
        private readonly HashSet<int> _idsIncluindoSubcategorias;
        /// <summary>
        /// Names resolved once at construction, for presentation.
        /// </summary>
        private readonly List<string> _categorias;

        /// <param name="ids">
        /// Ids das <see cref="Categoria"/> selecionadas pelo usuário na criação da política
        /// </param>
        /// <param name="representadaId">
        /// ID da <see cref="Representada"/>, necessário para o uso das instâncias de categoria.
        /// </param>
        /// <param name="minimo">
        /// Valor mínimo que a soma dos valores das <see cref="Categoria"/>  cadastradas nesse filtro devem atender.
        /// </param>
        /// <param name="maximo">
        /// Valor máximo que a soma dos valores das <see cref="Categoria"/> cadastradas nesse filtro devem atender.
        /// </param>
        public ValorTotalDaCategoria(IEnumerable<int> ids,
            int representadaId,
            ObterTodasAsCategoriasAPartirDoPaiUsecase obterTodasAsCategoriasAPartirDoPaiUsecase,
            ICategoriaGateway categoriaGateway,
            decimal? minimo = null,
            decimal? maximo = null)
        {
            Ids = ids.ToList();
            Minimo = minimo;
            Maximo = maximo;

            // Both lookups run in the constructor, so building the filter queries the database.
            _categorias = categoriaGateway.BuscarCategoriasPorListaDeIds(representadaId, Ids)
                .Select(categoria => categoria.Nome).ToList();

            IEnumerable<int> todasAsCategoriasAPartirDoPai = obterTodasAsCategoriasAPartirDoPaiUsecase.Executar(representadaId, Ids);
            _idsIncluindoSubcategorias = new HashSet<int>(todasAsCategoriasAPartirDoPai);
        }

        /// <summary>
        /// Avalia se os itens do pedido atendem as condições impostas em um 
        /// <see cref="IPoliticaDeDescontos"/> , disponíveis para serem filtrados
        /// </summary>
        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // Keyed only by this filter's hash code. Every item in the same calculation shares one
            // result, which holds because the sum covers the whole order, not the item.
            var parametros = new List<object> { GetHashCode() };
            (var satisfeito, var valorDaCategoria) = Cached.Get(nameof(ValorTotalDaCategoria) + "." + nameof(Avaliar), parametros, () =>
            {
                return ObterEhSatisfeitoEValorDaCategoria(_idsIncluindoSubcategorias, item.Pedido.Itens);
            }, "CalculadoraDeDesconto");

            return new ValorTotalDaCategoriaAvaliado(this, satisfeito, valorDaCategoria, _categorias);
        }

        /// <summary>
        /// Computes directly without the cache.
        /// </summary>
        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            return ObterEhSatisfeitoEValorDaCategoria(_idsIncluindoSubcategorias, item.Pedido.Itens).ehSatisfeito;
        }

        private (bool ehSatisfeito, decimal valorDasCategorias) ObterEhSatisfeitoEValorDaCategoria(HashSet<int> categoriaIds, List<IItemPedido> itens)
        {
            // Items with no category, and null items, are skipped. Example: items of 30 and 20 in
            // matching categories give 50.
            var valorDasCategorias = ObterTotal.DosItens(itens
                .Where(item => item != null && item.CategoriaId != null)
                .Where(item => categoriaIds.Contains(item.CategoriaId.Value))
            );

            return (ehSatisfeito: ValidaSeValorDaCategoriaCumpreRegrasDoFiltro(valorDasCategorias), valorDasCategorias);
        }

        private bool ValidaSeValorDaCategoriaCumpreRegrasDoFiltro(decimal valorDasCategorias)
        {
            return MinimoSatisfeito(valorDasCategorias)
                && MaximoSatisfeito(valorDasCategorias);
        }

        private bool MinimoSatisfeito(decimal valorDasCategorias)
        {
            // An inclusive bound; a null minimum always passes.
            return Minimo.HasValue ? valorDasCategorias >= Minimo : true;
        }

        private bool MaximoSatisfeito(decimal valorDasCategorias)
        {
            return Maximo.HasValue ? valorDasCategorias <= Maximo : true;
        }
    }
}
