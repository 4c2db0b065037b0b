/*
 * Maps the vendas_colaboradorcliente table, a link row that pairs a staff member with a client
 * within an account and carries a Liberado flag. ClienteID, ColaboradorID and Liberado are marked
 * Indexed, so queries that filter on them can use SQLite indexes.
 */
using Core.Clientes;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Colaboradores
{
    [Table("vendas_colaboradorcliente")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ColaboradorCliente : ModelBase
    {
        public ColaboradorCliente()
        {
        }

        [Column("cliente_id")]
        [JsonProperty("cliente_id")]
        [ReferenciaModel(typeof(Cliente))]
        [Indexed]
        public int ClienteID { get; set; }

        [Column("colaborador_id")]
        [JsonProperty("colaborador_id")]
        [ReferenciaModel(typeof(Colaborador))]
        [Indexed]
        public int ColaboradorID { get; set; }

        [Column("liberado")]
        [JsonProperty("liberado")]
        [Indexed]
        public bool Liberado { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }
    }
}
