/*
 * Loads one page of a client's invoices asynchronously.
 */
using System.Threading.Tasks;

namespace Core.Clientes.NotasFiscais.Interfaces
{
    public interface INotaFiscalService
    {
        Task<ModeloNotaFiscal> ObterNotasFiscaisAsync(int clienteId, int pagina);
    }
}
