/*
 * Row that links one collaborator to one represented company. It holds the commission and optional
 * maximum discount and surcharge, stored in representadas_representadacolaborador and sent as JSON
 * with opt-in members.
 */
using Core.Infraestrutura;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Colaboradores
{
    [Table("representadas_representadacolaborador")]
    [JsonObject(MemberSerialization.OptIn)]
    public class RepresentadaColaborador : ModelBase, IRepresentadaColaborador
    {
        [Column("colaborador_id")]
        [JsonProperty("colaborador_id")]
        [ReferenciaModel(typeof(Colaborador))]
        public int ColaboradorID { get; set; }

        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("comissao")]
        [JsonProperty("comissao")]
        public decimal Comissao { get; set; }

        /// <summary>
        /// Nullable. The gateway returns null as it is stored, without replacing it with a number.
        /// </summary>
        [Column("desconto_maximo")]
        [JsonProperty("desconto_maximo")]
        public decimal? DescontoMaximo { get; set; }
        
        /// <summary>
        /// Nullable like DescontoMaximo. ObterLimiteDeAcrescimoEDesconto returns it as the first
        /// tuple item.
        /// </summary>
        [Column("acrescimo_maximo")]
        [JsonProperty("acrescimo_maximo")]
        public decimal? AcrescimoMaximo { get; set; }
    }
}
