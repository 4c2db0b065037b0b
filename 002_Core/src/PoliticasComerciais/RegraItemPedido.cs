/*
 * Links an order item to a policy rule, together with the discount applied to it. Only the three
 * JsonProperty members are carried in JSON.
 */
using Newtonsoft.Json;
using Core.PoliticasComerciais.DescontosEmLote;
using SQLite;

namespace Core.PoliticasComerciais
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RegraItemPedido : IRegraItemPedido
    {
        [JsonProperty("desconto")]
        public decimal Desconto { get; set; }

        [JsonProperty("regra_id")]
        public int RegraID { get; set; }

        [JsonProperty("item_pedido_id")]
        public int ItemPedidoID { get; set; }

        [Ignore]
        public RegraDeDescontoStruct Regra { get; set; }
    }
}
