/*
 * Loads a client's credit limit model asynchronously by client ID.
 */
using System.Threading.Tasks;

namespace Core.Clientes.LimiteDeCredito.Interfaces
{
    public interface ILimiteCreditoService
    {
        Task<ModeloLimiteCredito> ObterModeloLimiteCreditoAsync(int clienteId);
    }
}
