/*
 * SQLite table and opt-in JSON mapping for a link between a client, a represented company and a
 * price table within an account (EmpresaID). ClienteTabelaPrecoSQLiteGateway reads only rows that
 * are not deleted.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Representadas;
using Core.Sincronizacao;
using Core.TabelasDePreco;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes
{
    [Table("representadas_clientetabelapreco")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ClienteTabelaPreco : ModelBase, IClienteTabelaPreco
    {
        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        /// <summary>
        /// Indexed because each gateway lookup filters by client.
        /// </summary>
        [Column("cliente_id")]
        [JsonProperty("cliente_id")]
        [ReferenciaModel(typeof(Cliente))]
        [Indexed]
        public int ClienteID { get; set; }

        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        /// <summary>
        /// Null means the link names no specific table. The gateway turns it into ID 0, the
        /// default-table marker.
        /// </summary>
        [Column("tabela_id")]
        [JsonProperty("tabela_id")]
        [ReferenciaModel(typeof(TabelaPreco))]
        public int? TabelaPrecoID { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
