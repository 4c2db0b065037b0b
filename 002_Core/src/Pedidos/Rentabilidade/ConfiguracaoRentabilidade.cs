/*
 * SQLite table and JSON sync model for a profitability configuration. It holds three band
 * thresholds, a type, whether bad items are blocked, and the owning company and represented
 * company.
 */
namespace Core.Pedidos.Rentabilidade
{
    using Newtonsoft.Json;
    using Core.Empresas;
    using Core.Infraestrutura;
    using Core.Representadas;
    using Core.Sincronizacao;
    using SQLite;

    [Table("rentabilidade_configuracaorentabilidade")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ConfiguracaoRentabilidade : ModelBase, IConfiguracaoRentabilidadeStruct
    {
        /// <summary>
        /// Both gateway queries filter on this column, so rows belonging to other accounts are not
        /// returned by them.
        /// </summary>
        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("faixa_otimo")]
        [JsonProperty("faixa_otimo")]
        public decimal FaixaOtimo { get; set; }

        [Column("faixa_bom")]
        [JsonProperty("faixa_bom")]
        public decimal FaixaBom { get; set; }

        [Column("faixa_regular")]
        [JsonProperty("faixa_regular")]
        public decimal FaixaRegular { get; set; }

        /// <summary>
        /// A Tipo of Desativada makes ConfiguracaoRentabilidadeEntity report the configuration as
        /// inactive.
        /// </summary>
        [Column("tipo")]
        [JsonProperty("tipo")]
        public TipoRentabilidadeEnum Tipo { get; set; }

        [Column("bloquear_itens_ruins")]
        [JsonProperty("bloquear_itens_ruins")]
        public bool BloquearItensRuins { get; set; }

        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }
    }
}
