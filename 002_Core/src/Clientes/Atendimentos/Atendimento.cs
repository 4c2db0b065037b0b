using System;
using Core.Agenda;
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.Atendimentos
{
    /// <summary>
    /// Atendimento efetivado com um ou mais clientes
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    [SQLite.Table("clientes_atendimento")]
    public class Atendimento : ModelBase
    {
        #region Propriedades

        /// <summary>
        /// Id da empresa
        /// </summary>
        [JsonProperty("empresa_id")]
        [SQLite.Column("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }


        /// <summary>
        /// Id do cliente
        /// </summary>
        [JsonProperty("cliente_id")]
        [SQLite.Column("cliente_id")]
        [ReferenciaModel(typeof(Cliente))]
        public int ClienteId { get; set; }


        /// <summary>
        /// Id do colaborador 
        /// </summary>
        [JsonProperty("colaborador_id")]
        [SQLite.Column("colaborador_id")]
        [ReferenciaModel(typeof(Colaborador))]
        public int ColaboradorId { get; set; }


        /// <summary>
        /// Início do atendimento
        /// </summary>
        [JsonProperty("data_inicio")]
        [SQLite.Column("data_inicio")]
        [JsonConverter(typeof(Sincronizacao.GeradorDeJsonParaModelsDaSincronizacao.DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime? DataInicio { get; set; }


        /// <summary>
        /// Fim do atendimento
        /// </summary> 
        [JsonProperty("data_fim")]
        [SQLite.Column("data_fim")]
        [JsonConverter(typeof(Sincronizacao.GeradorDeJsonParaModelsDaSincronizacao.DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime? DataFim { get; set; }


        /// <summary>
        /// Meio de contato que foi feito este atendimento
        /// </summary>
        [JsonProperty("tipo")]
        [SQLite.Column("tipo")]
        public int Tipo { get; set; }


        /// <summary>
        /// Meio de contato que foi feito este atendimento
        /// </summary> 
        [JsonIgnore]
        [SQLite.Ignore]
        public TiposDeEventoEnum TipoEnum => (TiposDeEventoEnum)Tipo;


        /// <summary>
        /// Motivo do atendimento
        /// </summary>
        [SQLite.Column("motivo"), Collation("NOCASE")]
        [JsonProperty("motivo")]
        public string Motivo { get; set; }


        /// <summary>
        /// Id do evento que gerou este atendimento
        /// </summary>
        [JsonProperty("evento_id")]
        [SQLite.Column("evento_id")]
        [ReferenciaModel(typeof(Evento))]
        public int? EventoId { get; set; }


        /// <summary>
        /// Id do resultado do atendimento
        /// </summary>
        [JsonProperty("resultado_id")]
        [SQLite.Column("resultado_id")]
        [ReferenciaModel(typeof(ResultadoAtendimento))]
        public int? ResultadoId { get; set; }


        /// <summary>
        /// Descrição do que aconteceu neste atendimento
        /// </summary>
        [JsonProperty("descricao")]
        [SQLite.Column("descricao"), Collation("NOCASE")]
        public string Descricao { get; set; }


        /// <summary>
        /// Flag que indica se a entidade foi excluída
        /// </summary>
        [JsonProperty("excluido")]
        [SQLite.Column("excluido")]
        public bool Excluido { get; set; }


        /// <summary>
        /// Data de criação
        /// </summary>
        [SQLite.Column("data_criacao")]
        [JsonProperty("data_criacao")]
        public DateTime? DataCriacao { get; set; }

        #endregion
    }
}
