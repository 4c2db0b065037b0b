/*
 * Checks what share of an order's total item quantity falls in a set of categories, including
 * their subcategories, against an optional inclusive minimum and maximum percentage. The
 * constructor expands the ids once through the subcategory use case. Avaliar computes the
 * order-wide satisfied and suggestible flags through a cache, then narrows suggestibility to items
 * whose own category is in the set. The result object receives the bounds, ids and category
 * lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Categorias;
using Core.Pedidos;
using Core.Pedidos.Modelo.ItemPedido;

namespace Core.PoliticasComerciais.Filtros
{
    public class ParticipacaoDaCategoriaNaQuantidadeDoPedido : Filtro
    {
        private readonly HashSet<int> _idsIncluindoSubcategorias;
        private readonly ObterCategoriasPorIds _obterCategoriasPorIds;
        private readonly int _representadaId;
        /// <summary>
        /// Passed through to the result object; this class never calls it.
        /// </summary>
        public delegate IEnumerable<ICategoria> ObterCategoriasPorIds(IEnumerable<int> ids);
        public List<int> Ids { get; }

        public decimal? Minimo { get; }

        public decimal? Maximo { get; }

        public ParticipacaoDaCategoriaNaQuantidadeDoPedido(IEnumerable<int> ids,
            int representadaId,
            ObterTodasAsCategoriasAPartirDoPaiUsecase obterTodasAsCategoriasAPartirDoPaiUsecase,
            ObterCategoriasPorIds obterCategoriasPorIds, 
            decimal? minimo = null,
            decimal? maximo = null)
        {
            Ids = ids.ToList();
            _representadaId = representadaId;
            Minimo = minimo;
            Maximo = maximo;
            _obterCategoriasPorIds = obterCategoriasPorIds;
            // The expansion happens once here; evaluation only reads the resulting set.
            var idsIncluindoSubcategorias = obterTodasAsCategoriasAPartirDoPaiUsecase.Executar(representadaId, Ids);
            _idsIncluindoSubcategorias = new HashSet<int>(idsIncluindoSubcategorias);
        }

        public override string ToString() =>
            $"{nameof(ParticipacaoDaCategoriaNaQuantidadeDoPedido)}(ids={string.Join(",", Ids)}, representada_id={_representadaId}, minimo={Minimo}, maximo={Maximo})";

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // The order-wide pair comes from Cached.Get, keyed by this method's name and this
            // instance's hash code, with the lambda as its computation. The per-item category
            // check below stays outside it.
            var (satisfeito, sugerivel) = Core.Infraestrutura.Utils.Cached.Get(
                $"{nameof(ParticipacaoDaCategoriaNaQuantidadeDoPedido)}.{nameof(Avaliar)}", new List<object> {GetHashCode()},
                () => SatisfeitoESugerivel(item.Pedido.Itens), "CalculadoraDeDesconto");

            // An item is suggestible only if the order-wide check says so and the item's category
            // is in the expanded set.
            return new ParticipacaoDaCategoriaNaQuantidadeDoPedidoAvaliado(this, satisfeito,
                sugerivel && FazParteDasCategorias(item), Minimo, Maximo, Ids, _obterCategoriasPorIds);
        }

        /// <summary>
        /// Computes the result directly, without going through the cache.
        /// </summary>
        protected override bool EhSatisfeitoPor(IItemPedido item) => SatisfeitoESugerivel(item.Pedido.Itens).Satisfeito;

        private (bool Satisfeito, bool Sugerivel) SatisfeitoESugerivel(IReadOnlyCollection<IItemPedido> itens)
        {
            var satisfeitoESugerivel = (Satisfeito: false, Sugerivel: false);

            // The denominator is the quantity over all items, whatever their category.
            decimal quantidadeDeItensTotal = IEnumerableIItemPedidoSomarQuantidadeDosItens.SomarQuantidadeDosItens(itens);
            var percentualDasCategoriasNaQuantidadeDoPedido =
                CalcularPercentualDasCategoriasNaQuantidadeDoPedido(itens, quantidadeDeItensTotal);
            satisfeitoESugerivel.Satisfeito = ValidaSePercentualCumpreRegrasDoFiltro(percentualDasCategoriasNaQuantidadeDoPedido);
            satisfeitoESugerivel.Sugerivel = DefinirSugerivel(satisfeitoESugerivel.Satisfeito, percentualDasCategoriasNaQuantidadeDoPedido);
            return satisfeitoESugerivel;
        }

        /// <summary>
        /// A null CategoriaId is looked up as 0.
        /// </summary>
        private bool FazParteDasCategorias(IItemPedido item) => _idsIncluindoSubcategorias.Contains(item.CategoriaId ?? 0);

        private decimal CalcularPercentualDasCategoriasNaQuantidadeDoPedido(IReadOnlyCollection<IItemPedido> itens,
            decimal quantidadeDeItensTotal)
        {
            // Items that are null or have no category are dropped before summing.
            var quantidadeDeItensDasCategorias =
                IEnumerableIItemPedidoSomarQuantidadeDosItens.SomarQuantidadeDosItens(itens
                    .Where(item => item != null && item.CategoriaId != null)
                    .Where(item => _idsIncluindoSubcategorias.Contains(item.CategoriaId.Value)));

            // Guards the division: zero total quantity, or none in the categories, yields 0
            // percent.
            if (quantidadeDeItensDasCategorias == 0 || quantidadeDeItensTotal == 0)
            {
                return 0;
            }

            // Example: 10 of 40 units in the categories gives 10 * 100 / 40 = 25.
            return (quantidadeDeItensDasCategorias * 100) / quantidadeDeItensTotal;
        }

        private bool ValidaSePercentualCumpreRegrasDoFiltro(decimal percentualDasCategoriasNaQuantidadeDoPedido)
        {
            // Both bounds are inclusive and each is skipped when unset, so with neither set any
            // percentage, even 0, passes.
            return MinimoSatisfeito(percentualDasCategoriasNaQuantidadeDoPedido) && MaximoSatisfeito(percentualDasCategoriasNaQuantidadeDoPedido);
        }

        private bool MinimoSatisfeito(decimal percentualDasCategoriasNaQuantidadeDoPedido)
        {
            return Minimo.HasValue ? percentualDasCategoriasNaQuantidadeDoPedido >=  Minimo.GetValueOrDefault() :
                true;
        }

        private bool MaximoSatisfeito(decimal percentualDasCategoriasNaQuantidadeDoPedido)
        {
            return Maximo.HasValue ? percentualDasCategoriasNaQuantidadeDoPedido <=  Maximo.GetValueOrDefault() :
                true;
        }

        /// <summary>
        /// The filter is suggestible only when unsatisfied because the share is below Minimo. With
        /// Minimo 30 and a share of 25 it is true, while 25 against Maximo 20 alone gives false.
        /// </summary>
        private bool DefinirSugerivel(bool satisfeito, decimal percentual) =>
            satisfeito ? false : Minimo.HasValue && Minimo.GetValueOrDefault() > percentual;

    }
}
