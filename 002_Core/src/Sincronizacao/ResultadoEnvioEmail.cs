/*
 * Sync result extended with a list of strings named EmailsNaoEnviados.
 */
using System.Collections.Generic;

namespace Core.Sincronizacao
{
    public class ResultadoEnvioEmail: ResultadoSincronizacao
    {
        public List<string> EmailsNaoEnviados { get; set; }
    }
}
