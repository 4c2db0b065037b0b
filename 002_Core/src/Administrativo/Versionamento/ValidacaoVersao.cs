/*
 * JSON-mapped version check result, read from the API's precisa_atualizar and versao_atual fields.
 */
using Newtonsoft.Json;

namespace Core.Administrativo.Versionamento
{
    public class ValidacaoVersao : IValidacaoVersao
    {
        [JsonProperty("precisa_atualizar")]
        public bool PrecisaAtualizar { get; set; }

        [JsonProperty("versao_atual")]
        public string VersaoAtual { get; set; }
    }
}
