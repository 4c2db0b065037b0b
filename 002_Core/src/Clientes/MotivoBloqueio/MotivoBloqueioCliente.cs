/*
 * Maps a customer block reason to the SQLite table vendas_motivobloqueiocliente and to JSON with
 * the same key names, each reason tied to the company referenced by EmpresaId.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.MotivoBloqueio
{
    [Table("vendas_motivobloqueiocliente")]
    [JsonObject(MemberSerialization.OptIn)]
    public class MotivoBloqueioCliente : ModelBase
    {
        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }
        [Column("motivo")]
        [JsonProperty("motivo")]
        public string Motivo { get; set; }
        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
