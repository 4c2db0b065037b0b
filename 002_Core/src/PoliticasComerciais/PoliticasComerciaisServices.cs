/*
 * Static entry point for policy helpers. The sign checks are forwarded to DescontoDePolitica and
 * the bulk-discount titles to DescontoEmLotePresenter, so the presenter and the validation code
 * can both go through this one class.
 */
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;

namespace Core.PoliticasComerciais
{
    public static class PoliticasComerciaisServices
    {
        /// <summary>
        /// Decides surcharge versus discount from the passed value alone.
        /// </summary>
        public static bool EhAcrescimo(decimal descontoMaximo)
        {
            return DescontoDePolitica.EhAcrescimo(descontoMaximo);
        }

        public static bool EhDesconto(decimal descontoMaximo)
        {
            return DescontoDePolitica.EhDesconto(descontoMaximo);
        }

        public static string ObterSubtituloParaDescontoEmLote(IEnumerable<PoliticaViewModel> viewModels)
        {
            return DescontoEmLotePresenter.ObterSubtituloParaDescontoEmLote(viewModels);
        }

        public static string ObterTituloParaDescontoEmLoteAplicar(DescontoViewModel descontoViewModel)
        {
            return DescontoEmLotePresenter.ObterTituloParaDescontoEmLoteAplicar(descontoViewModel);
        }
    }
}
