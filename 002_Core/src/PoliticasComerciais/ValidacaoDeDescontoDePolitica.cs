/*
 * Decimal validator whose allowed range depends on whether the policy limit is a surcharge or a
 * discount. Its error texts are built by PoliticasComerciaisPresenter.
 */
using Core.Infraestrutura.Validacao;

namespace Core.PoliticasComerciais
{
    internal class ValidacaoDeDescontoDePolitica : ValidacaoDecimal
    {
        private readonly bool _ehAcrescimo;

        public ValidacaoDeDescontoDePolitica(bool ehAcrescimo, decimal descontoMaximo)
        {
            _ehAcrescimo = ehAcrescimo;

            // For a surcharge, the floor is the negated limit and there is no ceiling; for
            // example, descontoMaximo -5 gives ValorMinimo 5, which turns on UsaValorPadrao. For a
            // discount, the range is 0 to descontoMaximo; for example, 10 gives 0 to 10.
            if (_ehAcrescimo)
            {
                ValorMinimo = decimal.Negate(descontoMaximo);
                ValorMaximo = decimal.MaxValue;
                if (ValorMinimo > 0)
                {
                    UsaValorPadrao = true;
                }
            }
            else
            {
                ValorMinimo = 0;
                ValorMaximo = descontoMaximo;
            }
        }

        protected override string ObterErroDeValorMaximoUltrapassado()
        {
            return ObterMensagemDeErroDeLimiteDeDescontoUltrapassado(ValorMaximo.GetValueOrDefault());
        }

        protected override string ObterErroDeValorMinimoUltrapassado()
        {
            return ObterMensagemDeErroDeLimiteDeDescontoUltrapassado(ValorMinimo.GetValueOrDefault());
        }

        protected string ObterMensagemDeErroDeLimiteDeDescontoUltrapassado(decimal valorLimite)
        {
            // Reverses the constructor's negation so the message reports the limit as it was
            // configured.
            if (_ehAcrescimo)
            {
                valorLimite = decimal.Negate(valorLimite);
            }

            return PoliticasComerciaisPresenter.ObterMensagemDeLimiteDeDescontoUltrapassado(valorLimite);
        }
    }
}
