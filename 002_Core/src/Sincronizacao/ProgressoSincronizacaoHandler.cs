/*
 * Delegate type for handlers that receive sync progress event arguments.
 */
using Core.Sincronizacao.UI;

namespace Core.Sincronizacao
{
    public delegate void ProgressoSincronizacaoHandler(ProgressoSincronizacaoEventArgs e);
}
