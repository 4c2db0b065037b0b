/*
 * Snapshot of a custom field's definition under the snake_case JSON names used by the PDF model.
 */
using Core.Pedidos.CamposCustom;
using Newtonsoft.Json;

namespace Core.Pedidos.PDF
{
    public record ModeloCampoPDF
    {
        [JsonProperty("id")]
        public int Id { get; }

        [JsonProperty("nome")]
        public string Nome { get; }

        [JsonProperty("tipo")]
        public string Tipo { get;}

        [JsonProperty("formato")]
        public int Formato { get; }

        [JsonProperty("casas_decimais")]
        public int CasasDecimais { get; }

        [JsonProperty("exibir_para_cliente")]
        public int ExibirParaCliente { get; }

        public ModeloCampoPDF(CampoCustom campo)
        {
            this.Id = campo.ID;
            this.Nome = campo.Nome;
            this.Tipo = campo.Tipo;
            this.Formato = campo.Formato;
            this.CasasDecimais = campo.CasasDecimais;
            // The nullable flag is sent as an integer: 1 when true, 0 when false or unset.
            this.ExibirParaCliente = 0;
            if (campo.ExibirParaClientes.HasValue)
                this.ExibirParaCliente = campo.ExibirParaClientes.Value ? 1 : 0;
        }
    }
}
