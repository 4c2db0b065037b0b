/*
 * Single-message discount-limit presenter, marked obsolete in favor of
 * IValidarLimiteDeAcrescimoEDescontoPresenter.
 */
using System;

namespace Core.Pedidos.LimiteDeDesconto
{
    [Obsolete("Usar IValidarLimiteDeAcrescimoEDescontoPresenter")]
    public interface IValidarLimiteDeDescontoPresenter
    {
        void ApresentarMensagemDeErroDeLimiteDeDesconto(decimal limiteDeDesconto);
    }
}
