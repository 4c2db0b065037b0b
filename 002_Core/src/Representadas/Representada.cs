/*
 * Entity for a representada, mapped both to the SQLite table representadas_representada and to
 * JSON, where only members marked JsonProperty are serialized. SQLite ignores the e-mail, phone
 * and contact lists, which are linked through ModelAninhado on RepresentadaID. ToString supplies
 * the display name and prefers the trade name. The first phone and first e-mail are cached lazily,
 * or filled from query columns with the same names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Contatos;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Representadas
{
    [Table("representadas_representada")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Representada : ModelBase, IRepresentada
    {
        public Representada() : base()
        {
            // Empty strings instead of null keep ToString and NomeSecundario working on a fresh
            // instance, and the lists start empty so that PrimeiroTelefone and PrimeiroEmail can
            // read Count.
            RazaoSocial = string.Empty;
            NomeFantasia = string.Empty;
            CNPJ = string.Empty;
            TipoPrevisaoComissao = "1";
            Emails = new List<Email>();
            Telefones = new List<Telefone>();
            Contatos = new List<Contato>();
        }
				
        /// <summary>
        /// NOCASE makes SQLite compare and sort this column without regard to letter case.
        /// </summary>
        [Column("razao_social"), Collation("NOCASE")]
        [JsonProperty("razao_social")]
        public string RazaoSocial { get; set; }

        [Column("nome_fantasia"), Collation("NOCASE")]
        [JsonProperty("nome_fantasia")]
        public string NomeFantasia { get; set; }

        [Column("cnpj")]
        [JsonProperty("cnpj")]
        public string CNPJ { get; set; }

        [Column("comissao")]
        [JsonProperty("comissao")]
        public decimal Comissao { get; set; }

        [Column("tipo_previsao_comissao")]
        [JsonProperty("tipo_previsao_comissao")]
        public string TipoPrevisaoComissao { get; set; }
		
        [Column("controlar_estoque")]
        [JsonProperty("controlar_estoque")]
        public bool ControlarEstoque { get; set; }	
		
        [Column("bloquear_produto_sem_estoque")]
        [JsonProperty("bloquear_produto_sem_estoque")]
        public bool? BloquearProdutoSemEstoque { get; set; }

        [Column("logomarca_base64")]
        [JsonProperty("logomarca_base64")]
        public string LogomarcaBase64 { get; set; }
		
        [Ignore]
        [JsonProperty("emails"), ModelAninhado(typeof(Email), "RepresentadaID")]
        public List<Email> Emails { get; set; }

        [Ignore]
        [JsonProperty("telefones"), ModelAninhado(typeof(Telefone), "RepresentadaID")]
        public List<Telefone> Telefones { get; set; }

        [Ignore]
        [JsonProperty("contatos"), ModelAninhado(typeof(Contato), "RepresentadaID")]
        public List<Contato> Contatos { get; set; }

        [Column("infos_adicionais")]
        [JsonProperty("infos_adicionais")]
        public string Observacao { get; set; }
		
        [Column("data_cadastro")]
        [JsonProperty("data_cadastro")]
        public DateTime DataCadastro { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
		
        [Column("empresa_id"), ReferenciaModel(typeof(Empresa))]
        [JsonProperty("empresa_id")]
        public int EmpresaID { get; set; }

        public override string ToString()
        {
            // A blank or whitespace trade name falls back to the corporate name.
            return !String.IsNullOrWhiteSpace(NomeFantasia) ? NomeFantasia : RazaoSocial;
        }

        public string Nome
        {
            get
            {
                return ToString();
            }
        }

        public override void Salvar()
        {
            // ID 0 marks a record that is not yet stored, so only the first save stamps the
            // registration time and turns stock control off.
            if (ID == 0)
            {
                DataCadastro = DateTime.Now;
                ControlarEstoque = false;
            }

            base.Salvar();
        }

        private string _primeiroTelefone;
        private string _primeiroEmail;

        public string NomeSecundario
        {
            get
            {
                // Returns empty when the display name already fell back to the corporate name. For
                // example, trade name 'Loja A' with corporate name 'A Ltda' gives 'A Ltda', and a
                // blank trade name gives ''. When both names are equal, the corporate name is
                // returned.
                if (ToString() == RazaoSocial && NomeFantasia != RazaoSocial)
                    return string.Empty;

                return RazaoSocial;
            }
        }

        public string PrimeiroTelefone
        {
            get
            {
                // A blank cached value is recomputed from the first phone on each read, and it
                // stays null when there are no phones. RepresentadaGatewaySQLite.Buscar selects a
                // column aliased PrimeiroTelefone, which matches this property.
                if (string.IsNullOrWhiteSpace(_primeiroTelefone))
                {
                _primeiroTelefone = Telefones.Count > 0 ? Telefones.FirstOrDefault().Numero : null;
                }

                return _primeiroTelefone;
            }
            set
            {
                _primeiroTelefone = value;
            }
        }

        public string PrimeiroEmail
        {
            get
            {
                // Uses the same lazy fallback as PrimeiroTelefone, based on the first e-mail and
                // the PrimeiroEmail column alias.
                if (string.IsNullOrWhiteSpace(_primeiroEmail))
                {
                    _primeiroEmail = Emails.Count > 0 ? Emails.FirstOrDefault().Email_ : null;
                }

                return _primeiroEmail;
            }
            set
            {
                _primeiroEmail = value;
            }
        }

        public override void OnAntesSalvarItemQueVeioDaSincronizacao()
        {
            // Synchronized records may arrive without a value for this flag, so it is stored as
            // false.
            if (BloquearProdutoSemEstoque == null)
                BloquearProdutoSemEstoque = false;
        }
    }
}
