/*
 * One invoice as it arrives in the notas_fiscais array; only JsonProperty members are read.
 * PedidoId may be null, and NotaFiscalMapper then leaves the order text null and skips the sync
 * check.
 */
using System;
using Newtonsoft.Json;

namespace Core.Clientes.NotasFiscais.Responses
{
        
    [JsonObject(MemberSerialization.OptIn)]
    public class NotaFiscalItemResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        
        [JsonProperty("pedido_id")]
        public int? PedidoId { get; set; }
        
        [JsonProperty("pedido_numero")]
        public string PedidoNumero { get; set; }
        
        [JsonProperty("numero")]
        public string Numero { get; set; }
        
        [JsonProperty("data_emissao")]
        public DateTime DataEmissao { get; set; }

        [JsonProperty("valor")]
        public decimal Valor { get; set; }
        
        [JsonProperty("link_pdf")]
        public string LinkPdf { get; set; }
        
        [JsonProperty("link_xml")]
        public string LinkXml { get; set; }
    }
}
