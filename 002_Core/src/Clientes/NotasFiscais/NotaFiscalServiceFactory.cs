/*
 * Gives out a fresh NotaFiscalService as the INotaFiscalService for each caller.
 */
using Core.Clientes.NotasFiscais.Interfaces;

namespace Core.Clientes.NotasFiscais
{
    public static class NotaFiscalServiceFactory
    {
        public static INotaFiscalService Make()
        {
            return new NotaFiscalService();
        }
    }
}
