/*
 * Maps agenda_roteiro_cliente, one client at a position within a roteiro.
 */
using Core.Clientes;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Roteirizacao
{
    [Table("agenda_roteiro_cliente")]
    [JsonObject(MemberSerialization.OptIn)]
    public class RoteiroCliente : ModelBase
    {
        /// <summary>
        /// Has no JsonProperty, so under opt-in serialization the parent id is left out of the JSON
        /// and comes from nesting under Roteiro.Clientes.
        /// </summary>
        [Column("roteiro_id")]
        [ReferenciaModel(typeof(Roteiro))]
        public int RoteiroId { get; set; }

        [Column("cliente_id")]
        [JsonProperty("cliente_id")]
        [ReferenciaModel(typeof(Cliente))]
        public int ClienteId { get; set; }

        [Column("ordem")]
        [JsonProperty("ordem")]
        public int Ordem { get; set; }
    }
}
