/*
 * Sync screen display modes; Resumido is 0 and so the default.
 */
namespace Core.Sincronizacao.UI
{
    public enum ModoDeVisualizacaoEnum
    {
        Resumido = 0,
        Completo = 1,
        LogarESincronizar = 2,
    }
}
