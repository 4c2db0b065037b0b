/*
 * Links one attendance to one order in clientes_atendimentopedido. Only the members marked with
 * JsonProperty are serialized. Both id columns are indexed for lookups from either side, and
 * Excluido marks a link as deleted without removing the row.
 */
using System;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Pedidos;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.Atendimentos
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    [SQLite.Table("clientes_atendimentopedido")]
    public class AtendimentoPedido : ModelBase
    {
        public AtendimentoPedido()
        {
            // Stamps the link with the device's local time when it is built. Values loaded from
            // the table or from JSON are assigned after the constructor runs and replace it.
            this.DataCriacao = DateTime.Now;
        }


        [JsonProperty("atendimento_id"), SQLite.Column("atendimento_id"), Indexed]
        [ReferenciaModel(typeof(Atendimento))]
        public int AtendimentoId { get; set; }


        [JsonProperty("data_criacao"), SQLite.Column("data_criacao")]
        public DateTime DataCriacao { get; set; }


        [JsonProperty("empresa_id"), SQLite.Column("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }


        [JsonProperty("excluido"), SQLite.Column("excluido")]
        public bool Excluido { get; set; }


        [JsonProperty("pedido_id"), SQLite.Column("pedido_id"), Indexed]
        [ReferenciaModel(typeof(Pedido))]
        public int PedidoId { get; set; }
    }
}
