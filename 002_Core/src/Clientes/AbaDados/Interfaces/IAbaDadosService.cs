/*
 * Loads, asynchronously, the model behind a client's data tab.
 */
using System.Threading.Tasks;

namespace Core.Clientes.AbaDados.Interfaces
{
    public interface IAbaDadosService
    {
        Task<ModeloAbaDados> CarregarModeloAbaDadosAsync();
    }
}
