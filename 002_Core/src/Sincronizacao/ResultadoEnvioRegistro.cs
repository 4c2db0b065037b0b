/*
 * Record-sending result that keeps the raw JObject reply and reads an error type from the
 * tipo_erro JSON field.
 */
using Core.Infraestrutura;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Core.Sincronizacao
{
    public class ResultadoEnvioRegistro: ResultadoSincronizacao
    {
        public JObject JsonRetorno { get; set; }

        [JsonProperty("tipo_erro")]
        public string TipoErro { get; set; }

        public ResultadoEnvioRegistro() : base() { }

        public ResultadoEnvioRegistro(StatusSincronizacao status, string mensagem) : base(status,mensagem) { }

    }
}
