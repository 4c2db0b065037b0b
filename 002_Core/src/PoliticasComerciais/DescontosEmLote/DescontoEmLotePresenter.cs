/*
 * Picks the fixed titles and subtitles for the batch-discount screens, choosing discount wording,
 * surcharge (acréscimo) wording or both from view models or from a discount value. Every member is
 * static. Whether a value counts as a surcharge is decided by
 * PoliticasComerciaisServices.EhAcrescimo.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class DescontoEmLotePresenter
    {
        private const string SubtituloParaDescontoEmLoteQuandoDescontoEAcrescimo = "Escolha a regra que precisa ter o desconto ou acréscimo substituído";
        private const string SubtituloParaDescontoEmLoteQuandoAcrescimo = "Escolha a regra que precisa ter o acréscimo substituído";
        private const string SubtituloParaDescontoEmLoteQuandoDesconto = "Escolha a regra que precisa ter o desconto substituído";

        public static string ObterSubtituloParaDescontoEmLote(IEnumerable<PoliticaViewModel> viewModels)
        {
            var existeAcrescimo = viewModels.ExisteAcrescimo();
            var existeDesconto = viewModels.ExisteDesconto();

            // When both kinds are present, that case takes precedence. When neither is present,
            // including for an empty sequence, the discount wording is returned.
            if (existeAcrescimo && existeDesconto)
                return SubtituloParaDescontoEmLoteQuandoDescontoEAcrescimo;

            if (existeAcrescimo)
                return SubtituloParaDescontoEmLoteQuandoAcrescimo;

            return SubtituloParaDescontoEmLoteQuandoDesconto;
        }

        public static string ObterTituloParaDescontoEmLoteAplicar(DescontoViewModel descontoViewModel)
        {
            // Only EhAcrescimo on the view model decides; any other case gets the discount title.
            return descontoViewModel.EhAcrescimo ? TituloParaDescontoEmLoteAplicarAcrescimo : TituloParaDescontoEmLoteAplicarDesconto;
        }

        private const string TituloParaDescontoEmLoteAplicarDesconto = "Substituir Desconto";
        
        private const string TituloParaDescontoEmLoteAplicarAcrescimo = "Substituir Acréscimo";

        public static string ObterTituloParaDescontoEmLoteItensAfetados(IEnumerable<RegraAplicadaItemViewModel> viewModels)
        {
            // Only the first view model decides for the whole list, so a mixed list takes the
            // wording of its first entry.
            if (ItensSaoAfetadosPorAcrescimo(viewModels))
                return DescontoEmLoteItensAfetadosPorAcrescimo;

            return DescontoEmLoteItensAfetadosPorDesconto;
        }

        private static bool ItensSaoAfetadosPorAcrescimo(IEnumerable<RegraAplicadaItemViewModel> viewModels)
        {
            RegraAplicadaItemViewModel itemViewModel = viewModels.FirstOrDefault();
            // An empty sequence falls back to the discount title.
            if (itemViewModel == null)
                return false;

            return PoliticasComerciaisServices.EhAcrescimo(itemViewModel.DescontoMaximo);
        }

        private const string DescontoEmLoteItensAfetadosPorDesconto = "Itens com desconto da política comercial";

        private const string DescontoEmLoteItensAfetadosPorAcrescimo = "Itens com acréscimo da política comercial";

        /// <summary>
        /// Overload for callers holding only a discount value; it applies the same EhAcrescimo test
        /// as the list overload.
        /// </summary>
        public static string ObterTituloParaDescontoEmLoteItensAfetados(decimal desconto)
        {
            if (ItensSaoAfetadosPorAcrescimo(desconto))
                return DescontoEmLoteItensAfetadosPorAcrescimo;

            return DescontoEmLoteItensAfetadosPorDesconto;
        }

        private static bool ItensSaoAfetadosPorAcrescimo(decimal desconto)
        {
            return PoliticasComerciaisServices.EhAcrescimo(desconto);
        }
    }
}
