/*
 * NCM code row of the SQLite table impostos_ncm, exchanged as JSON through only its JsonProperty
 * members and linked to an Empresa and a Representada by id. Codigo starts empty rather than null
 * and compares case-insensitively.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Impostos.NCMs
{
    [Table("impostos_ncm"), JsonObject(MemberSerialization.OptIn)]
    public class NCM : ModelBase
    {
        public NCM()
        {
            Codigo = string.Empty;
        }

        [Column("codigo"), Collation("NOCASE"), JsonProperty("codigo")]
        public string Codigo { get; set; }

        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("representada_id"), JsonProperty("representada_id"), ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }
    }
}
