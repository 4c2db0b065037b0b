/*
 * Maps the columns of a client data query onto properties by their SQLite-net Column names. Unlike
 * Categoria, it has no Table or JSON attributes.
 */
using SQLite;

namespace Core.Clientes.AbaDados.Models
{
    public class ClienteAbaDadosModel
    {
        [Column("id")]
        public int ID { get; set; }

        [Column("cadastrado_offline")]
        public bool CadastradoOffline { get; set; }

        [Column("nome_fantasia")]
        public string NomeFantasia { get; set; }

        [Column("razao_social")]
        public string RazaoSocial { get; set; }

        /// <summary>
        /// Held as a string, so leading zeros are kept as stored.
        /// </summary>
        [Column("cnpj")]
        public string CNPJ { get; set; }

        [Column("bloqueado")]
        public bool Bloqueado { get; set; }

        /// <summary>
        /// Nullable, so a NULL column reads as null instead of 0. RedeID and ExcecaoFiscalID follow
        /// the same rule.
        /// </summary>
        [Column("motivo_bloqueio_id")]
        public int? MotivoBloqueioId { get; set; }

        [Column("rede_id")]
        public int? RedeID { get; set; }

        [Column("observacao")]
        public string Observacao { get; set; }

        [Column("rua")]
        public string Rua { get; set; }

        [Column("numero")]
        public string Numero { get; set; }

        [Column("bairro")]
        public string Bairro { get; set; }

        [Column("complemento")]
        public string Complemento { get; set; }

        [Column("cep")]
        public string CEP { get; set; }

        [Column("cidade")]
        public string Cidade { get; set; }

        [Column("estado")]
        public string Estado { get; set; }

        [Column("inscricao_estadual")]
        public string InscricaoEstadual { get; set; }

        [Column("suframa")]
        public string Suframa { get; set; }

        [Column("excecao_fiscal_id")]
        public int? ExcecaoFiscalID { get; set; }

        /// <summary>
        /// The property name differs from its column: it holds the exception's description, while
        /// ExcecaoFiscalID holds its ID.
        /// </summary>
        [Column("descricao_excecao_fiscal")]
        public string ExcecaoFiscal { get; set; }
    }
}
