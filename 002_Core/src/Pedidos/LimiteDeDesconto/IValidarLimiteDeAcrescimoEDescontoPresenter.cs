/*
 * Shows the error for an exceeded surcharge limit or discount limit, given the limit value.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public interface IValidarLimiteDeAcrescimoEDescontoPresenter
    {
        void ApresentarMensagemDeErroDeLimiteDeAcrescimo(decimal limite);
        void ApresentarMensagemDeErroDeLimiteDeDesconto(decimal limite);
    }
}
