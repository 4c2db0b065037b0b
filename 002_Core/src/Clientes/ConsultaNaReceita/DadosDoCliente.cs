/*
 * Holds the address and naming data found under the dados key of the CNPJ lookup reply. Every
 * field, numero and cep included, is a string exactly as the JSON gives it, and a missing key
 * stays null.
 */
using Newtonsoft.Json;

namespace Core.Clientes.ConsultaNaReceita
{
    public class DadosDoCliente
    {
        [JsonProperty("complemento")]
        public string Complemento { get; set; }
        [JsonProperty("razao_social")]
        public string RazaoSocial { get; set; }
        [JsonProperty("nome_fantasia")]
        public string NomeFantasia { get; set; }
        [JsonProperty("bairro")]
        public string Bairro { get; set; }
        [JsonProperty("cidade")]
        public string Cidade { get; set; }
        [JsonProperty("numero")]
        public string Numero { get; set; }
        [JsonProperty("cep")]
        public string Cep { get; set; }
        [JsonProperty("endereco")]
        public string Endereco { get; set; }
        [JsonProperty("estado")]
        public string Estado { get; set; }
    }
}
