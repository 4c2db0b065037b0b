/*
 * SQLite table and JSON sync model for an order type owned by a company.
 */
namespace Core.Pedidos.TiposDePedido
{
    using Core.Empresas;
    using Core.Infraestrutura;
    using Core.Sincronizacao;
    using Newtonsoft.Json;
    using SQLite;

    [Table("pedidos_tipopedido")]
    [JsonObject(MemberSerialization.OptIn)]
    public class TipoPedido : ModelBase, ITipoPedido
    {
        [Column("nome")]
        [JsonProperty("nome")]
        public string Nome { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }

        /// <summary>
        /// Deleted types stay in the table with Excluido set, and TipoPedidoGatewaySQLite leaves
        /// them out of its list.
        /// </summary>
        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
