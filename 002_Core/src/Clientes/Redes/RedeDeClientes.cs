/*
 * Maps a client network record to the local SQLite table and to its JSON sync fields, with the
 * owning company and a soft-delete flag.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.Redes
{
    [Table("rede_de_clientes")]
    [JsonObject(MemberSerialization.OptIn)]
    public class RedeDeClientes : ModelBase
    {
        /// <summary>
        /// With NOCASE, SQLite compares and sorts names on this column without regard to case.
        /// </summary>
        [Column("nome"), Collation("NOCASE")]
        [JsonProperty("nome")]
        public string Nome { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
