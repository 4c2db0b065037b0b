/*
 * Checks whether items from a set of categories, subcategories included, make up a share of the
 * order's gross weight between optional minimum and maximum percentages. The constructor expands
 * the chosen IDs into all their subcategories once. SatisfeitoESugerivel sums the weight of items
 * in that set, divides it by the whole order's weight and tests the result against the bounds.
 * Avaliar wraps that result in a ParticipacaoDaCategoriaNoPesoBrutoAvaliado, marking it
 * suggestible only for items that belong to the categories. EhSatisfeitoPor reuses the same
 * computation.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Categorias;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.PoliticasComerciais.Filtros
{
    public class ParticipacaoDaCategoriaNoPesoBrutoDoPedido : Filtro
    {
        private readonly HashSet<int> _idsIncluindoSubcategorias;
        private readonly ObterCategoriasPorIds _obterCategoriasPorIds;
        private readonly int _representadaId;

        public ParticipacaoDaCategoriaNoPesoBrutoDoPedido(IEnumerable<int> ids, int representadaId,
            ObterTodasAsCategoriasAPartirDoPaiUsecase obterTodasAsCategoriasAPartirDoPaiUsecase,
            ObterCategoriasPorIds obterCategoriasPorIds, decimal? minimo = null, decimal? maximo = null)
        {
            // ToList copies the input, so later changes to the caller's sequence do not alter Ids.
            Ids = ids.ToList();
            _representadaId = representadaId;
            Minimo = minimo;
            Maximo = maximo;
            _obterCategoriasPorIds = obterCategoriasPorIds;

            // The subcategory expansion runs once here, so category changes made after the filter
            // is built are not seen by it.
            var obterSubcategoriaIds = obterTodasAsCategoriasAPartirDoPaiUsecase.Executar(representadaId, Ids);
            _idsIncluindoSubcategorias = new HashSet<int>(obterSubcategoriaIds);
        }

        public List<int> Ids { get; }
        public decimal? Minimo { get; }
        public decimal? Maximo { get; }

        public override string ToString() =>
            $"{nameof(ParticipacaoDaCategoriaNoPesoBrutoDoPedido)}(ids={string.Join(",", Ids)}, representada_id={_representadaId}, minimo={Minimo}, maximo={Maximo})";

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // Both this call and the inner computation pass Cached.Get a key made of the method
            // name and this filter's hash code, grouped under CalculadoraDeDesconto.
            var (satisfeito, sugerivel) = Cached.Get($"{nameof(ParticipacaoDaCategoriaNoPesoBrutoDoPedido)}.Avaliar",
                new List<object> {GetHashCode()},
                () =>
                    SatisfeitoESugerivel(item.Pedido.Itens), nameof(CalculadoraDeDesconto));

            // Even when the share is too low, an item is marked suggestible only if it is in the
            // expanded category set.
            return new ParticipacaoDaCategoriaNoPesoBrutoAvaliado(this, satisfeito, sugerivel && FazParteDasCategorias(item), Minimo,
                Maximo, Ids, _obterCategoriasPorIds);
        }

        private bool FazParteDasCategorias(IItemPedido item)
        {
            // An item without a category is looked up as 0.
            return _idsIncluindoSubcategorias.Contains(item.CategoriaId.GetValueOrDefault());
        }

        protected override bool EhSatisfeitoPor(IItemPedido item) =>
            SatisfeitoESugerivel(item.Pedido.Itens).Satisfeito;

        private (bool Satisfeito, bool Sugerivel) SatisfeitoESugerivel(IReadOnlyCollection<IItemPedido> itens)
        {
            return Cached.Get($"{nameof(ParticipacaoDaCategoriaNoPesoBrutoDoPedido)}.Avaliar",
                new List<object> {GetHashCode()}, () =>
                {
                    var resultado = (Satisfeito: false, Sugerivel: false);
                    var pesoBrutoDoPedido = itens.SomarPesoBrutoDosItens();

                    // An order with zero weight, such as an empty one, returns neither satisfied
                    // nor suggestible, and the division below never runs.
                    if (pesoBrutoDoPedido == 0)
                        return resultado;

                    var percentual =
                        CalcularPercentualDasCategoriasNoPesoBrutoDoPedido(_idsIncluindoSubcategorias, itens,
                            pesoBrutoDoPedido);

                    resultado.Satisfeito = ValidaSePercentualCumpreRegrasDoFiltro(percentual);
                    resultado.Sugerivel = DefinirSugerivel(resultado.Satisfeito, percentual);

                    return resultado;
                }, nameof(CalculadoraDeDesconto));
        }

        private decimal CalcularPercentualDasCategoriasNoPesoBrutoDoPedido(ICollection<int> categoriaIds,
            IReadOnlyCollection<IItemPedido> itens, decimal pesoBrutoDoPedido)
        {
            // Example: an order weighing 200 with 50 from the chosen categories gives 50 * 100 /
            // 200 = 25 percent. Null items and items without a category are skipped.
            return itens.Where(item => item != null).Where(item => item.CategoriaId.HasValue)
                .Where(item => categoriaIds.Contains(item.CategoriaId.Value))
                .SomarPesoBrutoDosItens() * 100 / pesoBrutoDoPedido;
        }

        private bool ValidaSePercentualCumpreRegrasDoFiltro(decimal percentualDasCategoriasNaQuantidadeDoPedido)
        {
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

        private bool DefinirSugerivel(bool satisfeito, decimal percentual)
        {
            // Suggesting applies only when the share is below a set minimum. With minimo 30 and a
            // share of 25 percent it returns true; a share above maximo returns false.
            if (satisfeito)
                return false;
            if (!Minimo.HasValue)
                return false;
            return Minimo > percentual;
        }

        public delegate IEnumerable<ICategoria> ObterCategoriasPorIds(IEnumerable<int> ids);
    }
}
