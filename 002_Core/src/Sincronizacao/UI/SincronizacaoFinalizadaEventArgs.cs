/*
 * Carries the sync result to handlers of the finished-with-result event.
 */
namespace Core.Sincronizacao.UI
{
    public class SincronizacaoFinalizadaEventArgs
    {
        public SincronizacaoFinalizadaEventArgs(ResultadoSincronizacao resultado)
        {
            Resultado = resultado;
        }

        public ResultadoSincronizacao Resultado { get; }
    }
}
