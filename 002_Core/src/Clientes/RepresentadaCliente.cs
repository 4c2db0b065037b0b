/*
 * SQLite table and opt-in JSON mapping for a client's link to a represented company within an
 * account (EmpresaID). RepresentadaClienteGatewaySQLite uses these links to restrict which
 * represented companies a client can be used with.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes
{
    [Table("representadas_representadacliente")]
    [JsonObject(MemberSerialization.OptIn)]
    public class RepresentadaCliente : ModelBase
    {
        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("cliente_id")]
        [JsonProperty("cliente_id")]
        [ReferenciaModel(typeof(Cliente))]
        public int ClienteID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        /// <summary>
        /// Rows marked deleted are ignored by the access check.
        /// </summary>
        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
