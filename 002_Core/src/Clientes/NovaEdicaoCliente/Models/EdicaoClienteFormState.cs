/*
 * Holds one customer's editable data. The SQLite library's Column attributes map these properties
 * to query result columns, while the phone and email lists are filled separately by the service.
 */
using SQLite;
using System.Collections.Generic;

namespace Core.Clientes.NovaEdicaoCliente.Models
{
    public class EdicaoClienteFormState
    {
        [Column("id")] public int Id { get; set; }
        [Column("empresa_id")] public int EmpresaId { get; set; }
        [Column("tipo")] public TipoPessoa TipoPessoa { get; set; }
        /// <summary>
        /// The storage column is named cnpj, but the value is validated as either CPF or CNPJ
        /// together with TipoPessoa.
        /// </summary>
        [Column("cnpj")] public string Documento { get; set; }
        [Column("razao_social")] public string RazaoSocial { get; set; }
        [Column("nome_fantasia")] public string NomeFantasia { get; set; }
        [Column("inscricao_estadual")] public string InscricaoEstadual { get; set; }
        [Column("suframa")] public string Suframa { get; set; }
        /// <summary>
        /// A null id means no fiscal exception, segment or network is chosen. The matching
        /// descricao columns carry the display text.
        /// </summary>
        [Column("excecao_fiscal_id")] public int? ExcecaoFiscalId { get; set; }
        [Column("descricao_excecao_fiscal")] public string ExcecaoFiscal { get; set; }
        [Column("segmento_id")] public int? SegmentoId { get; set; }
        [Column("descricao_segmento")] public string Segmento { get; set; }
        [Column("rede_id")] public int? RedeId { get; set; }
        [Column("descricao_rede")] public string Rede { get; set; }
        [Column("cep")] public string Cep { get; set; }
        [Column("rua")] public string Rua { get; set; }
        [Column("numero")] public string Numero { get; set; }
        [Column("complemento")] public string Complemento { get; set; }
        [Column("bairro")] public string Bairro { get; set; }
        [Column("cidade")] public string Cidade { get; set; }
        [Column("estado")] public string Estado { get; set; }
        [Column("observacao")] public string InformacoesAdicionais { get; set; }
        /// <summary>
        /// These last four properties have no Column attribute. The service sets Telefones and
        /// Emails after the main load.
        /// </summary>
        public List<string> Telefones { get; set; }
        public List<string> Emails { get; set; }
        public string RamoAtividade { get; set; }
        public int? AnoFundacao { get; set; }
    }
}
