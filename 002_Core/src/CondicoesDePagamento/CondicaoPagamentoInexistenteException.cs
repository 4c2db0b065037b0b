/*
 * Raised by the gateway's ID lookup when no row matches the ID within its company; the message
 * includes the ID.
 */
using System;

namespace Core.CondicoesDePagamento
{
    public class CondicaoPagamentoInexistenteException : Exception
    {
        public CondicaoPagamentoInexistenteException(int condicaoPagamentoID) : base($"Não existe Condição de Pagamento com ID '{condicaoPagamentoID}'.")
        {

        }
    }
}
