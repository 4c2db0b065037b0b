/*
 * Plain mutable client record implementing ICliente, with the same kinds of fields as a client
 * row: identity, offline-change flags, names, tax data, address, account and links. Unlike the
 * SQLite models here, it carries no table, column or JSON attributes, so it maps nothing by
 * itself.
 */
using Core.Clientes.Titulos;
using System;

namespace Core.Clientes
{
    public class ClienteStruct : ICliente
    {
        public int ID { get; set; }
        public string UniqueID { get; set; }

        public DateTime UltimaAlteracao { get; set; }

        /// <summary>
        /// Flags for records created or changed while offline.
        /// </summary>
        public bool CadastradoOffline { get; set; }
        public bool AlteradoOffline { get; set; }

        public string CamposAlterados { get; set; }

        public string RazaoSocial { get; set; }

        public string RazaoSocialPesquisavel { get; set; }

        public string NomeFantasia { get; set; }

        public string NomeFantasiaPesquisavel { get; set; }

        public string NomeOrdenavel { get; set; }

        public string Tipo { get; set; }

        /// <summary>
        /// A single field holds both CPF and CNPJ numbers, as with the same-named field that
        /// ClientePresenter formats.
        /// </summary>
        public string CNPJ { get; set; }

        public string InscricaoEstadual { get; set; }

        public string RamoAtividade { get; set; }

        /// <summary>
        /// Nullable, so it can be left without a founding year. RedeID, ExcecaoFiscalID and
        /// SegmentoId can likewise hold no link.
        /// </summary>
        public int? AnoFundacao { get; set; }

        public string Suframa { get; set; }

        public string Rua { get; set; }

        public string Numero { get; set; }

        public string Complemento { get; set; }

        public string CEP { get; set; }

        public string Bairro { get; set; }

        public string Cidade { get; set; }

        public string CidadePesquisavel { get; set; }

        public string Estado { get; set; }

        public string Observacao { get; set; }

        public DateTime DataCadastro { get; set; }

        /// <summary>
        /// Deletion flag kept on the record rather than removing it.
        /// </summary>
        public bool Excluido { get; set; }

        public int? RedeID { get; set; }

        public int EmpresaID { get; set; }

        public int? ExcecaoFiscalID { get; set; }

        public StatusTitulosAbertosDoCliente StatusTitulosDoCliente { get; set; }

        public int? SegmentoId { get; set; }
    }
}
