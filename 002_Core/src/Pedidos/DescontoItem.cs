/*
 * Maps one stored discount value for an order item to the pedidos_descontoitem table and to JSON.
 * It carries an integer Ordem and IDs that link it to the order, the item and the company.
 */
using SQLite;
using Newtonsoft.Json;
using Core.Infraestrutura;
using Core.Sincronizacao;

namespace Core.Pedidos
{
    [Table("pedidos_descontoitem"), JsonObject(MemberSerialization.OptIn)]
    public class DescontoItem : ModelBase
    {
        #region Atributos de coluna

        [Column("desconto")]
        [JsonProperty("desconto")]
        public decimal Desconto { get; set; }

        [Column("ordem")]
        [JsonProperty("ordem")]
        public int Ordem { get; set; }

        [Column("pedido_id")]
        [JsonProperty("pedido_id")]
        [ReferenciaModel(typeof(Pedido))]
        public int PedidoID { get; set; }

        [Column("item_pedido_id")]
        [JsonProperty("item_pedido_id")]
        [ReferenciaModel(typeof(ItemPedido))]
        public int ItemPedidoID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresas.Empresa))]
        public int EmpresaID { get; set; }

        #endregion
    }
}
