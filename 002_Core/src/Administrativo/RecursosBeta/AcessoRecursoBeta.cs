/*
 * SQLite and JSON model of one company's access to a beta feature, stored in the
 * administrativo_acessorecursobeta table.
 */
using Core.Empresas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Core.Administrativo.RecursosBeta
{
    [Table("administrativo_acessorecursobeta")]
    [JsonObject(MemberSerialization.OptIn)]
    public class AcessoRecursoBeta : Infraestrutura.ModelBase
    {
        [Column("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        [JsonProperty("empresa_id")]
        public int EmpresaID { get; set; }


        [Column("recurso")]
        [JsonProperty("recurso")]
        [Collation("NOCASE")]
        public string Recurso { get; set; }

        [Column("data_liberacao")]
        [JsonProperty("data_liberacao")]
        public DateTime DataLiberacao { get; set; }

        /// <summary>
        /// A set block date revokes access; the gateway counts only rows where this is null.
        /// </summary>
        [Column("data_bloqueio")]
        [JsonProperty("data_bloqueio")]
        public DateTime? DataBloqueio { get; set; }
    }
}
