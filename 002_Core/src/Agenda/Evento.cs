/*
 * Persisted and synchronised model of one agenda event. SQLite maps each property to a column of
 * agenda_evento. Newtonsoft.Json writes only members marked JsonProperty, using the same
 * snake_case names as the columns.
 */
using Core.Clientes;
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Roteirizacao;
using Core.Sincronizacao;
using static Core.Sincronizacao.GeradorDeJsonParaModelsDaSincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Core.Agenda
{
    /// <summary>
    /// OptIn means only members carrying JsonProperty reach the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Table("agenda_evento")]
    public class Evento : ModelBase
    {
        /// <summary>
        /// ReferenciaModel names the model each ID points to. ClienteId and RecorrenciaId are
        /// nullable, so an event may have neither a client nor a recurrence.
        /// </summary>
        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }
        [Column("cliente_id"), JsonProperty("cliente_id"), ReferenciaModel(typeof(Cliente))]
        public int? ClienteId { get; set; }
        [Column("colaborador_id"), JsonProperty("colaborador_id"), ReferenciaModel(typeof(Colaborador))]
        public int ColaboradorId { get; set; }
        [Column("recorrencia_id"), JsonProperty("recorrencia_id"), ReferenciaModel(typeof(Recorrencia))]
        public int? RecorrenciaId { get; set; }
        /// <summary>
        /// In JSON the date travels as text in the pattern yyyy-MM-dd HH:mm:ss, through
        /// DateFormatConverter.
        /// </summary>
        [Column("data_evento"), JsonProperty("data_evento"), JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime DataEvento { get; set; }
        [Column("tipo"), JsonProperty("tipo")]
        public int Tipo { get; set; }
        /// <summary>
        /// Recomputed from Tipo on each read and never stored. A Tipo with no matching enum member
        /// still casts without error.
        /// </summary>
        [Ignore, JsonIgnore]
        public TiposDeEventoEnum TipoEnum => (TiposDeEventoEnum)Tipo;
        [Column("realizado"), JsonProperty("realizado")]
        public bool Realizado { get; set; }
        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }
        [Column("gerou_atendimento"), JsonProperty("gerou_atendimento")]
        public bool? GerouAtendimento { get; set; }
        /// <summary>
        /// NOCASE collation makes SQLite compare descriptions without regard to letter case.
        /// </summary>
        [Column("descricao"), JsonProperty("descricao"), Collation("NOCASE")]
        public string Descricao { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to the local time at which the object is constructed.
        /// </summary>
        [Column("data_criacao"), JsonProperty("data_criacao")]
        public DateTime DataCriacao { get; set; } = DateTime.Now;
    }
}
