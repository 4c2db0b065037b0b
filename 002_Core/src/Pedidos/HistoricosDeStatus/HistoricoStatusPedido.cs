/*
 * Maps one row of the pedidos_historicostatuscustompedido SQLite table: a custom status name and a
 * note given to an order at a creation date. With MemberSerialization.OptIn, only properties
 * marked JsonProperty take part in JSON; here they use the same names as the columns.
 */
namespace Core.Pedidos.HistoricosDeStatus
{
    using Core.Empresas;
    using Core.Infraestrutura;
    using Core.Sincronizacao;
    using System;
    using SQLite;
    using Newtonsoft.Json;

    [Table("pedidos_historicostatuscustompedido")]
    [JsonObject(MemberSerialization.OptIn)]
    public class HistoricoStatusPedido : ModelBase, IHistoricoStatusPedido
    {
        [Column("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        [JsonProperty("empresa_id")]
        public int EmpresaId { get; set; }

        /// <summary>
        /// Indexed because the gateway filters history by PedidoId on every query.
        /// </summary>
        [Column("pedido_id")]
        [Indexed]
        [ReferenciaModel(typeof(Pedido))]
        [JsonProperty("pedido_id")]
        public int PedidoId { get; set; }

        /// <summary>
        /// NOCASE collation makes SQLite comparisons and sorting on this text ignore ASCII letter
        /// case.
        /// </summary>
        [Column("anotacao")]
        [Collation("NOCASE")]
        [JsonProperty("anotacao")]
        public string Anotacao { get; set; }

        [Column("data_criacao")]
        [JsonProperty("data_criacao")]
        public DateTime DataCriacao { get; set; }

        [Column("status_custom_nome")]
        [Collation("NOCASE")]
        [JsonProperty("status_custom_nome")]
        public string StatusCustomNome { get; set; }
    }
}
