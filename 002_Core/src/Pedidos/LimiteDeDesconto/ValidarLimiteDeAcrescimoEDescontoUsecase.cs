/*
 * Decides whether a signed percentage breaks the configured limits. Negatives are acréscimo,
 * checked against the first tuple element; positives are desconto, checked against the second.
 * Zero never breaks anything, and when the plan does not allow limits every input passes.
 */
using System;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarLimiteDeAcrescimoEDescontoUsecase
    {
        public virtual ResultadoValidacaoLimiteDeAcrescimoEDesconto Executar(
                bool permiteVisualizarLimite, 
                (decimal?, decimal?) limite,
                decimal percentualDeDescontoOuAcrescimoTotal)
        {   
            if (permiteVisualizarLimite)
            {
                // For example, -12 with an acréscimo limit of 10 gives Acrescimo with Limite 10,
                // while -8 passes.
                if (EhAcrescimo(percentualDeDescontoOuAcrescimoTotal) && ExtrapolouLimite(limite.Item1, percentualDeDescontoOuAcrescimoTotal))
                {
                    return new ResultadoValidacaoLimiteDeAcrescimoEDesconto(LimiteDeDescontoEnum.Acrescimo, limite.Item1);
                }

                if (EhDesconto(percentualDeDescontoOuAcrescimoTotal) && ExtrapolouLimite(limite.Item2, percentualDeDescontoOuAcrescimoTotal))
                {
                    return new ResultadoValidacaoLimiteDeAcrescimoEDesconto(LimiteDeDescontoEnum.Desconto, limite.Item2);
                }
            }

            return new ResultadoValidacaoLimiteDeAcrescimoEDesconto(LimiteDeDescontoEnum.NaoExtrapolou);
        }

        private bool EhAcrescimo(decimal valor)
        {
            return valor < decimal.Zero;
        }

        private bool EhDesconto(decimal valor)
        {
            return valor > decimal.Zero;
        }

        private bool ExtrapolouLimite(decimal? limite, decimal informado)
        {
            if (LimiteEhLivre(limite))
            {
                return false;
            }

            // Acréscimo arrives negative, so the magnitude is compared. A value equal to the limit
            // still passes, for example 10 against 10.
            var informadoValorAbsoluto = Math.Abs(informado);

            return informadoValorAbsoluto > limite;
        }

        private bool LimiteEhLivre(decimal? limite)
        {
            // A null limit means no limit at all, whereas a limit of 0 rejects any non-zero
            // percentage.
            return limite == null;
        }
    }
}
