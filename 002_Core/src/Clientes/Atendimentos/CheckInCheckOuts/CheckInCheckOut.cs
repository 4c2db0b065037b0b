/*
 * Defines the check-in/check-out record that is stored in a SQLite table and serialized to JSON
 * for synchronization, together with an extension that fills its time and position from a location
 * reading. The extension copies the reading's timestamp converted to local time into DataRegistro.
 * It sets GpsNativo to false when the reading came from a mock. It converts the reading's
 * latitude, longitude and precision to decimal.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Geolocalizacao;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;
using static Core.Sincronizacao.GeradorDeJsonParaModelsDaSincronizacao;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    internal static class CheckInCheckOutAtribuirLocalizacao
    {
        /// <summary>
        /// Overwrites DataRegistro, GpsNativo, Latitude, Longitude and Precisao, and leaves the
        /// identifying fields and Tipo as they are, so callers set those separately.
        /// </summary>
        internal static void AtribuirLocalizacao(this CheckInCheckOut @this, Localizacao localizacao)
        {
            @this.DataRegistro = localizacao.Timestamp.LocalDateTime;
            // GpsNativo is the inverse of the mock flag: a reading marked OriginadoDeUmMock
            // produces false.
            @this.GpsNativo = !localizacao.OriginadoDeUmMock;
            @this.Latitude = Convert.ToDecimal(localizacao.Latitude);
            @this.Longitude = Convert.ToDecimal(localizacao.Longitude);
            @this.Precisao = Convert.ToDecimal(localizacao.Precisao);
        }
    }

    /// <summary>
    /// With MemberSerialization.OptIn, Json.NET serializes only the properties that carry
    /// JsonProperty; every mapped column here has one.
    /// </summary>
    [Table("clientes_checkincheckout")]
    [JsonObject(MemberSerialization.OptIn)]
    public class CheckInCheckOut : ModelBase
    {
        public CheckInCheckOut()
        {
        }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }

        [Column("cliente_id")]
        [JsonProperty("cliente_id")]
        [ReferenciaModel(typeof(Cliente))]
        public int ClienteId { get; set; }

        /// <summary>
        /// The index on atendimento_id supports lookups of check-ins and check-outs by attendance.
        /// </summary>
        [Indexed]
        [Column("atendimento_id")]
        [JsonProperty("atendimento_id")]
        [ReferenciaModel(typeof(Atendimento))]
        public int AtendimentoId { get; set; }

        [Column("tipo")]
        [JsonProperty("tipo")]
        public int Tipo { get; set; }

        [Column("precisao")]
        [JsonProperty("precisao")]
        public decimal? Precisao { get; set; }

        [Column("latitude")]
        [JsonProperty("latitude")]
        public decimal Latitude { get; set; }

        [Column("longitude")]
        [JsonProperty("longitude")]
        public decimal Longitude { get; set; }

        [Column("gps_nativo")]
        [JsonProperty("gps_nativo")]
        public bool GpsNativo { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("data_criacao")]
        [JsonProperty("data_criacao")]
        public DateTime? DataCriacao { get; set; }

        /// <summary>
        /// DataRegistro is written as "yyyy-MM-dd HH:mm:ss" with no offset, so the value travels as
        /// local time truncated to whole seconds.
        /// </summary>
        [Column("data_registro")]
        [JsonProperty("data_registro")]
        [JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime DataRegistro { get; set; }
    }
}
