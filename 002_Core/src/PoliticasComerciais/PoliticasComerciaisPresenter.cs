/*
 * Builds the Portuguese messages shown when a policy discount limit is exceeded. Each message
 * takes the limit value and asks PoliticasComerciaisServices whether it counts as a surcharge.
 * From that answer it picks the words for minimum versus maximum and surcharge versus discount,
 * then appends the limit formatted without its sign.
 */
using Core.CasasDecimais;
using Core.PoliticasComerciais.DescontosEmLote;
using System;

namespace Core.PoliticasComerciais
{
    public static class PoliticasComerciaisPresenter
    {
        /// <summary>
        /// Produces the same text as the decimal overload, reading the limit from DescontoMaximo
        /// and the name from NomeDaPolitica on the consolidated rule.
        /// </summary>
        public static string ObterMensagemDeLimiteDeDescontoUltrapassadoComNomeDaPolitica(IRegraItemPedidoConsolidada desconto)
        {
            return String.Format("O percentual {0} de {1} da política comercial {2} é: {3}",
                ObterMinimoOuMaximo(desconto.DescontoMaximo),
                ObterAcrescimoOuDesconto(desconto).ToLower(),
                desconto.NomeDaPolitica,
                ObterLimiteDeDescontoFormatado(desconto.DescontoMaximo));
        }

        public static string ObterMensagemDeLimiteDeDescontoUltrapassadoComNomeDaPolitica(decimal descontoMaximo, string nomeDaPolitica)
        {
            return String.Format("O percentual {0} de {1} da política comercial {2} é: {3}",
                ObterMinimoOuMaximo(descontoMaximo),
                ObterAcrescimoOuDesconto(descontoMaximo).ToLower(),
                nomeDaPolitica,
                ObterLimiteDeDescontoFormatado(descontoMaximo));
        }

        /// <summary>
        /// Variant without a policy name; ValidacaoDeDescontoDePolitica builds its error texts
        /// through this method.
        /// </summary>
        public static string ObterMensagemDeLimiteDeDescontoUltrapassado(decimal descontoMaximoOuMinimo)
        {
            return String.Format("O percentual {0} de {1} permitido é de: {2}",
                ObterMinimoOuMaximo(descontoMaximoOuMinimo),
                ObterAcrescimoOuDesconto(descontoMaximoOuMinimo).ToLower(),
                ObterLimiteDeDescontoFormatado(descontoMaximoOuMinimo));
        }

        /// <summary>
        /// A surcharge limit is treated as a floor and a discount limit as a ceiling, which is why
        /// one gets "mínimo" and the other "máximo".
        /// </summary>
        private static object ObterMinimoOuMaximo(decimal descontoMaximo)
        {
            return PoliticasComerciaisServices.EhAcrescimo(descontoMaximo) ? "mínimo" : "máximo";
        }

        private static string ObterAcrescimoOuDesconto(IRegraItemPedidoConsolidada desconto)
        {
            return ObterAcrescimoOuDesconto(desconto.DescontoMaximo);
        }

        private static string ObterAcrescimoOuDesconto(decimal desconto)
        {
            return PoliticasComerciaisServices.EhAcrescimo(desconto) ? "Acréscimo" : "Desconto";
        }

        /// <summary>
        /// Math.Abs drops the sign, so direction is conveyed only by the words chosen above. The
        /// formatting itself is done by CamposDoItemDoPedido.DescontoDePolitica.
        /// </summary>
        private static string ObterLimiteDeDescontoFormatado(decimal descontoMaximoOuMinimo)
        {
            return CamposDoItemDoPedido.DescontoDePolitica.Apresentar(Math.Abs(descontoMaximoOuMinimo));
        }
    }
}
