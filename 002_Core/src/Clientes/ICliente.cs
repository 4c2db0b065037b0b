/*
 * Shape of a client record as the core layer sees it: identity, offline tracking flags, names, tax
 * data, address, and optional links to a rede, tax exception and segment. Razão social, nome
 * fantasia and cidade each have a Pesquisavel counterpart, and NomeOrdenavel sits beside the
 * names, so searchable and sortable forms are stored apart from the displayed ones.
 */
using System;

namespace Core.Clientes
{
    public interface ICliente
    {
        int ID { get; set; }
        string UniqueID { get; set; }
        /// <summary>
        /// UltimaAlteracao, CadastradoOffline, AlteradoOffline and CamposAlterados match the IModel
        /// members of the same names, together with ID.
        /// </summary>
        DateTime UltimaAlteracao { get; set; }
        bool CadastradoOffline { get; set; }
        bool AlteradoOffline { get; set; }
        string CamposAlterados { get; set; }
        string RazaoSocial { get; set; }
        string RazaoSocialPesquisavel { get; set; }
        string NomeFantasia { get; set; }
        string NomeFantasiaPesquisavel { get; set; }
        string NomeOrdenavel { get; set; }
        string Tipo { get; set; }
        string CNPJ { get; set; }
        string InscricaoEstadual { get; set; }
        string RamoAtividade { get; set; }
        /// <summary>
        /// Nullable, so a client can have no founding year recorded.
        /// </summary>
        int? AnoFundacao { get; set; }
        string Suframa { get; set; }
        string Rua { get; set; }
        string Numero { get; set; }
        string Complemento { get; set; }
        string CEP { get; set; }
        string Bairro { get; set; }
        string Cidade { get; set; }
        string CidadePesquisavel { get; set; }
        string Estado { get; set; }
        string Observacao { get; set; }
        DateTime DataCadastro { get; set; }
        bool Excluido { get; set; }
        /// <summary>
        /// These three links are nullable, so a client may have none of them, while EmpresaID
        /// always holds a value.
        /// </summary>
        int? RedeID { get; set; }
        int EmpresaID { get; set; }
        int? ExcecaoFiscalID { get; set; }
        int? SegmentoId { get; set; }
        /// <summary>
        /// Summary of the client's open titles; its zero default, NaoPossuiTitulos, reads as having
        /// no titles.
        /// </summary>
        Clientes.Titulos.StatusTitulosAbertosDoCliente StatusTitulosDoCliente { get; set; }
    }
}
