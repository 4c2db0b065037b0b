/*
 * Outcome of a B2B access check. VerificarAcessoB2B assigns Status itself, and the email list
 * starts empty rather than null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Core.Clientes.B2B
{
    public class ResultadoAcessoB2B
    {
        public StatusAcessoB2B Status;


        [JsonProperty("lista_emails_sem_acesso")]
        public List<string> EmailsSemAcesso = new List<string>();


        public ResultadoAcessoB2B()
        {

        }
    }
}
