/*
 * Maps the agenda_roteiro table and its opt-in JSON form, so only members marked JsonProperty are
 * serialized. The ReferenciaModel attributes tie it to Empresa, Colaborador and Recorrencia by id.
 * Its client list is not stored in this table and is carried as nested RoteiroCliente records
 * linked back through RoteiroId.
 */
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Core.Roteirizacao
{
    [Table("agenda_roteiro")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Roteiro : ModelBase
    {
        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }

        [Column("colaborador_id")]
        [JsonProperty("colaborador_id")]
        [ReferenciaModel(typeof(Colaborador))]
        public int ColaboradorId { get; set; }

        /// <summary>
        /// Indexed because roteiros are looked up by recurrence id, for example by
        /// RoteiroGatewayFactory gateways when naming a roteiro or creating its events.
        /// </summary>
        [Indexed]
        [Column("recorrencia_id")]
        [JsonProperty("recorrencia_id")]
        [ReferenciaModel(typeof(Recorrencia))]
        public int RecorrenciaId { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("nome")]
        [JsonProperty("nome")]
        public string Nome { get; set; }

        /// <summary>
        /// Serialized in a fixed "yyyy-MM-dd HH:mm:ss" layout; the date-expansion use case relabels
        /// this value as UTC without shifting its clock time.
        /// </summary>
        [Column("data_inicio")]
        [JsonProperty("data_inicio")]
        [JsonConverter(typeof(GeradorDeJsonParaModelsDaSincronizacao.DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime DataInicio { get; set; }

        [Column("periodo_recorrencia")]
        [JsonProperty("periodo_recorrencia")]
        public PeriodoRecorrenciaRoteiro PeriodoRecorrencia { get; set; }

        [Column("dia_da_semana")]
        [JsonProperty("dia_da_semana")]
        public DiaDaSemanaRoteiro? DiaDaSemana { get; set; }

        [Column("ativo")]
        [JsonProperty("ativo")]
        public bool Ativo { get; set; }

        /// <summary>
        /// Ignored by SQLite, so it is never a column; ModelAninhado names RoteiroCliente.RoteiroId
        /// as the key that links each child to this roteiro.
        /// </summary>
        [Ignore]
        [JsonProperty("clientes")]
        [ModelAninhado(typeof(RoteiroCliente), nameof(RoteiroCliente.RoteiroId))]
        public List<RoteiroCliente> Clientes { get; set; }
    }
}
