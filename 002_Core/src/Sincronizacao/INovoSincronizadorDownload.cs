/*
 * Download contract returning a success flag; the model list parameter is optional and defaults to
 * null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Sincronizacao
{
    public interface INovoSincronizadorDownload
    {
        Task<bool> BuscarModels(List<ModelSincronizacao> modelsParaSincronizar = null);
    }
}
