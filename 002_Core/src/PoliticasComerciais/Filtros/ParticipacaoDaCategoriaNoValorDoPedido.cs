/*
 * Checks whether items from chosen categories, subcategories included, account for a share of the
 * order's product value within optional minimum and maximum percentages. The constructor expands
 * the IDs into subcategories once. SatisfeitoESugerivel divides the value of matching items (price
 * times quantity) by the order total from ObterTotalEmProdutos and tests the percentage. Avaliar
 * turns the result into a ParticipacaoDaCategoriaNoValorDoPedidoAvaliado that is suggestible only
 * for items inside the category set. EhSatisfeitoPor reads the same result.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Categorias;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.Calculos;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.PoliticasComerciais.Filtros
{
    public class ParticipacaoDaCategoriaNoValorDoPedido : Filtro
    {
        private readonly HashSet<int> _idsIncluindoSubcategorias;
        private readonly ObterCategoriasPorIds _obterCategoriasPorIds;
        private readonly int _representadaId;

        public ParticipacaoDaCategoriaNoValorDoPedido(IEnumerable<int> ids, int representadaId,
            ObterTodasAsCategoriasAPartirDoPaiUsecase obterTodasAsCategoriasAPartirDoPaiUsecase,
            ObterCategoriasPorIds obterCategoriasPorIds, decimal? minimo = null, decimal? maximo = null)
        {
            Ids = ids.ToList();
            _representadaId = representadaId;
            Minimo = minimo;
            Maximo = maximo;
            _obterCategoriasPorIds = obterCategoriasPorIds;

            // Subcategories are resolved once at construction, so the filter keeps the category
            // tree as it stood then.
            var obterSubcategoriaIds = obterTodasAsCategoriasAPartirDoPaiUsecase.Executar(representadaId, Ids);
            _idsIncluindoSubcategorias = new HashSet<int>(obterSubcategoriaIds);
        }

        public List<int> Ids { get; }
        public decimal? Minimo { get; }
        public decimal? Maximo { get; }

        public override string ToString() =>
            $"{nameof(ParticipacaoDaCategoriaNaQuantidadeDoPedido)}(ids={string.Join(",", Ids)}, representada_id={_representadaId}, minimo={Minimo}, maximo={Maximo})";

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // Cached.Get receives the computation as a delegate, keyed by the method name plus
            // this filter's hash code and grouped under CalculadoraDeDesconto.
            var (satisfeito, sugerivel) = Cached.Get($"{nameof(ParticipacaoDaCategoriaNoValorDoPedido)}.Avaliar",
                new List<object> {GetHashCode()},
                () =>
                    SatisfeitoESugerivel(item), nameof(CalculadoraDeDesconto));

            // A share below the minimum is offered as a suggestion only on items whose category is
            // in the expanded set.
            return new ParticipacaoDaCategoriaNoValorDoPedidoAvaliado(this, satisfeito, sugerivel && FazParteDasCategorias(item), Minimo,
                Maximo, Ids, _obterCategoriasPorIds);
        }

        private bool FazParteDasCategorias(IItemPedido item)
        {
            // An item without a category is looked up as 0.
            return _idsIncluindoSubcategorias.Contains(item.CategoriaId.GetValueOrDefault());
        }

        protected override bool EhSatisfeitoPor(IItemPedido item) =>
            SatisfeitoESugerivel(item).Satisfeito;

        private (bool Satisfeito, bool Sugerivel) SatisfeitoESugerivel(IItemPedido item)
        {
            return Cached.Get($"{nameof(ParticipacaoDaCategoriaNoValorDoPedido)}.Avaliar",
                new List<object> {GetHashCode()},
                () =>
                {
                    var resultado = (Satisfeito: false, Sugerivel: false);
                    var valorTotalpedido = ObterTotalEmProdutos.DoPedido(item.Pedido);

                    // A zero order total yields neither satisfied nor suggestible, and the
                    // division below never runs.
                    if (valorTotalpedido == 0)
                        return resultado;

                    var percentual = CalcularPercentualDasCategoriasNoValorDoPedido(_idsIncluindoSubcategorias, item.Pedido.Itens, valorTotalpedido);
                    
                    resultado.Satisfeito = ValidaSePercentualCumpreRegrasDoFiltro(percentual);
                    resultado.Sugerivel = DefinirSugerivel(resultado.Satisfeito, percentual);

                    return resultado;
                }, nameof(CalculadoraDeDesconto));
        }

        private decimal CalcularPercentualDasCategoriasNoValorDoPedido(ICollection<int> categoriaIds,
            IReadOnlyCollection<IItemPedido> itens, decimal valorTotalPedido)
        {
            var itensFiltradosPorCategoria = itens.Where(item => item != null)
            .Where(item => item.CategoriaId.HasValue)
            .Where(item => categoriaIds.Contains(item.CategoriaId.Value));

            // Example: matching items of 2 units at 15 and 1 unit at 30 sum to 60. With an order
            // total of 240, the share is 60 * 100 / 240 = 25 percent.
            return SomarValorDosItens(itensFiltradosPorCategoria) * 100 / valorTotalPedido;
        }
        
        private bool ValidaSePercentualCumpreRegrasDoFiltro(decimal percentualDasCategoriasNaQuantidadeDoPedido)
        {
            // A zero share never satisfies, even with no minimum, so an order with no items from
            // these categories fails the filter.
            if (percentualDasCategoriasNaQuantidadeDoPedido == 0)
                return false;

            return MinimoSatisfeito(percentualDasCategoriasNaQuantidadeDoPedido) &&
                   MaximoSatisfeito(percentualDasCategoriasNaQuantidadeDoPedido);
        }

        private bool MinimoSatisfeito(decimal percentualDasCategoriasNaQuantidadeDoPedido)
        {
            if (!Minimo.HasValue)
                return true;
            return percentualDasCategoriasNaQuantidadeDoPedido >= Minimo;
        }

        private bool MaximoSatisfeito(decimal percentualDasCategoriasNaQuantidadeDoPedido)
        {
            if (!Maximo.HasValue)
                return true;
            return percentualDasCategoriasNaQuantidadeDoPedido <= Maximo;
        }

        /// <summary>
        /// Each item's value is PrecoFinal times Quantidade; the divisor comes from
        /// ObterTotalEmProdutos instead.
        /// </summary>
        private decimal SomarValorDosItens(IEnumerable<IItemPedido> itens) => itens.Sum(item => item.PrecoFinal * item.Quantidade);
        
        private bool DefinirSugerivel(bool satisfeito, decimal percentual)
        {
            // Only a share under a set minimum is suggestible. Minimo 30 against a share of 25
            // percent gives true; a share over maximo gives false.
            if (satisfeito)
                return false;
            if (!Minimo.HasValue)
                return false;
            return Minimo > percentual;
        }

        public delegate IEnumerable<ICategoria> ObterCategoriasPorIds(IEnumerable<int> ids);
    }
}
