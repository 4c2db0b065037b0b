/*
 * Carries the outcome of a limit check: which kind of limit was exceeded, if any, and that limit's
 * value. The one-argument constructor leaves Limite null, as used for NaoExtrapolou results.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public class ResultadoValidacaoLimiteDeAcrescimoEDesconto
    {
        public LimiteDeDescontoEnum Extrapolou { get; }
        public decimal? Limite { get; }

        public ResultadoValidacaoLimiteDeAcrescimoEDesconto(LimiteDeDescontoEnum extrapolou)
        {
            Extrapolou = extrapolou;
        }

        public ResultadoValidacaoLimiteDeAcrescimoEDesconto(LimiteDeDescontoEnum extrapolou, decimal? limite)
            : this(extrapolou)
        {
            Limite = limite;
        }
    }
}
