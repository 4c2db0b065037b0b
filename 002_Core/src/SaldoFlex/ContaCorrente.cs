/*
 * Maps one flex balance account per company, represented firm and collaborator to the
 * conta_corrente SQLite table and to JSON. Only members marked JsonProperty are serialized,
 * because of the opt-in setting. Accounts whose Excluido is set are ignored by the gateway lookups
 * and by its balance update.
 */
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Core.Representadas;
using Newtonsoft.Json;
using SQLite;

namespace Core.SaldoFlex
{
    /// <summary>
    /// Column names double as JSON keys, so the local table and the serialized form use the same
    /// field names.
    /// </summary>
    [Table("conta_corrente")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ContaCorrente : ModelBase
    {
        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }

        [Column("colaborador_id")]
        [JsonProperty("colaborador_id")]
        [ReferenciaModel(typeof(Colaborador))]
        public int ColaboradorId { get; set; }

        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaId { get; set; }

        /// <summary>
        /// When false, PossuiAcessoAoSaldoFlexUseCase denies flex access even though the account
        /// exists.
        /// </summary>
        [Column("ativo")]
        [JsonProperty("ativo")]
        public bool Ativo { get; set; }

        /// <summary>
        /// Stored balance only; the current balance shown to users also adds the flex of orders not
        /// yet synchronized.
        /// </summary>
        [Column("saldo_atual")]
        [JsonProperty("saldo_atual")]
        public decimal SaldoAtual { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
