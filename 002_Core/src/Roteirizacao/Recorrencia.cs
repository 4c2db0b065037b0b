/*
 * Maps the agenda_recorrencia table and its opt-in JSON form, holding the cron text that schedules
 * a roteiro and the company it belongs to.
 */
using Core.Infraestrutura;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Core.Roteirizacao
{
    [Table("agenda_recorrencia")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Recorrencia : ModelBase
    {
        [Column("tipo")]
        [JsonProperty("tipo")]
        public int Tipo { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        public int EmpresaId { get; set; }

        /// <summary>
        /// An empty string means a single occurrence at the roteiro's own start date, while null or
        /// whitespace yields no dates at all.
        /// </summary>
        [Column("cron")]
        [JsonProperty("cron")]
        public string Cron { get; set; }

        [Column("data_inicio")]
        [JsonProperty("data_inicio")]
        public DateTime DataInicio { get; set; }
    }
}
