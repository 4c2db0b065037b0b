/*
 * Maps the representadas_colaboradortabelapreco table. Each row ties a staff member to a price
 * table for one representada within an account and carries a soft-delete flag, which the gateway's
 * query excludes.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Representadas;
using Core.Sincronizacao;
using Core.TabelasDePreco;
using Newtonsoft.Json;
using SQLite;

namespace Core.Colaboradores
{
    [Table("representadas_colaboradortabelapreco")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ColaboradorTabelaPreco : ModelBase, IColaboradorTabelaPreco
    {
        [Column("colaborador_id")]
        [JsonProperty("colaborador_id")]
        [ReferenciaModel(typeof(Colaborador))]
        [Indexed]
        public int ColaboradorID { get; set; }

        /// <summary>
        /// Nullable. ColaboradorTabelaPrecoSQLiteGateway reports a null value as table ID 0 and
        /// also sets that row's ID to 0.
        /// </summary>
        [Column("tabela_id")]
        [JsonProperty("tabela_id")]
        [ReferenciaModel(typeof(TabelaPreco))]
        public int? TabelaID { get; set; }

        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
