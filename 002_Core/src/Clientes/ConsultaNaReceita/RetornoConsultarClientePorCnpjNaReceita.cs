/*
 * Reply of the CNPJ lookup; on failure ConsultarClientePorCnpjNaReceita builds one locally with
 * Erro and Mensagem set and Dados null.
 */
using Newtonsoft.Json;

namespace Core.Clientes.ConsultaNaReceita
{
    public class RetornoConsultarClientePorCnpjNaReceita
    {
        [JsonProperty("erro")]
        public string Erro { get; set; }

        [JsonProperty("mensagem")]
        public string Mensagem { get; set; }

        [JsonProperty("dados")]
        public DadosDoCliente Dados { get; set; }
    }
}
