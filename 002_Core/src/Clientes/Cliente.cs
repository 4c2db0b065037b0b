/*
 * Maps a client record to the vendas_cliente SQLite table and to the sync JSON, and derives extra
 * columns for searching and sorting. Saving goes through Salvar, or through
 * OnAntesSalvarItemQueVeioDaSincronizacao for items that arrive through sync. Both paths fill the
 * *_pesquisavel columns first and then NomeOrdenavel from them, before the row is written. A newly
 * inserted client is also linked to the logged-in collaborator when that collaborator has
 * BloquearClientes set. The ICliente members turn the stored fields into display values: main and
 * secondary name, first phone and e-mail, and city with state.
 */
using System;
using System.Collections.Generic;
using Core.Colaboradores;
using Core.Contatos;
using Core.Impostos.ExcecoesFiscais;
using Core.Infraestrutura;
using static Core.Infraestrutura.Database.MobileBD;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using Core.Empresas;
using Core.Clientes.Redes;
using Newtonsoft.Json;
using SQLite;
using System.Linq;
using System.Text;
using Core.Clientes.MotivoBloqueio;
using Core.Clientes.Segmentos;
using Core.Clientes.Titulos;

namespace Core.Clientes
{
    /// <summary>
    /// JSON is opt-in, so only members with JsonProperty are serialized. The searchable and sorting
    /// columns, Endereco, the first phone and e-mail, and the status and block-description
    /// properties never travel through sync.
    /// </summary>
    [Table("vendas_cliente")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Cliente : ModelBase, ICliente
    {
        /// <summary>
        /// Strings and lists start empty so that ToString, PrimeiroTelefone and PrimeiroEmail can
        /// run on a fresh object. Numero is left null, which Endereco allows for.
        /// </summary>
        public Cliente()
        {
            RazaoSocial = string.Empty;
            NomeFantasia = string.Empty;
            Tipo = string.Empty;
            CNPJ = string.Empty;
            InscricaoEstadual = string.Empty;
            RamoAtividade = string.Empty;
            Suframa = string.Empty;
            Rua = string.Empty;
            Complemento = string.Empty;
            CEP = string.Empty;
            Bairro = string.Empty;
            Cidade = string.Empty;
            Estado = string.Empty;
            Observacao = string.Empty;
            Emails = new List<Email>();
            EnderecosAdicionais = new List<EnderecoAdicional>();
            Telefones = new List<Telefone>();
            Contatos = new List<Contato>();
        }

        /// <summary>
        /// NOCASE collation makes SQLite compare and sort this column ignoring ASCII letter case.
        /// </summary>
        [Column("razao_social")][Collation("NOCASE")]
        [JsonProperty("razao_social")]
        public string RazaoSocial { get; set; }

        /// <summary>
        /// Has no JsonProperty and is recomputed locally from RazaoSocial on each save, so it only
        /// reflects RazaoSocial as of the last save.
        /// </summary>
        [Column("razao_social_pesquisavel")][Collation("NOCASE")]
        public string RazaoSocialPesquisavel { get; set; }

        [Column("nome_fantasia")][Collation("NOCASE")]
        [JsonProperty("nome_fantasia")]
        public string NomeFantasia { get; set; }

        [Column("nome_fantasia_pesquisavel")][Collation("NOCASE")]
        public string NomeFantasiaPesquisavel { get; set; }

        /// <summary>
        /// Sort key for the client search ORDER BY and its keyset pagination;
        /// PopularCamposOrdenaveis sets it.
        /// </summary>
        [Column("nome_ordenavel")][Collation("NOCASE")]
        public string NomeOrdenavel { get; set; }

        [Column("tipo")]
        [JsonProperty("tipo")]
        public string Tipo { get; set; }

        [Column("cnpj")][Collation("NOCASE")]
        [JsonProperty("cnpj")]
        public string CNPJ { get; set; }

        [Column("inscricao_estadual")]
        [JsonProperty("inscricao_estadual")]
        public string InscricaoEstadual { get; set; }

        /// <summary>
        /// Esse campo atualmente existe apenas para sincronização.
        /// Campos relacionados são DEPRECATED, pertecem somente a DALDELIX.
        /// Exibir apenas para clientes que estão salvos com o campo preenchido no sistema.
        /// </summary>
        [Obsolete("Campos DEPRECATED DALDELIX. Exibir apenas para clientes com campo cadastrados no sistema.")]
        [Column("ramo_atividade")]
        [JsonProperty("ramo_atividade")]
        public string RamoAtividade { get; set; }

        /// <summary>
        /// Esse campo atualmente existe apenas para sincronização.
        /// Campos relacionados são DEPRECATED, pertecem somente a DALDELIX.
        /// Exibir apenas para clientes que estão salvos com o campo preenchido no sistema.
        /// </summary>
        [Obsolete("Campos DEPRECATED DALDELIX. Exibir apenas para clientes com campo cadastrados no sistema.")]
        [Column("ano_fundacao")]
        [JsonProperty("ano_fundacao")]
        public int? AnoFundacao { get; set; }

        [Column("suframa")]
        [JsonProperty("suframa")]
        public string Suframa { get; set; }

        /// <summary>
        /// Ignore keeps this list out of the vendas_cliente table, so it is carried only in JSON;
        /// the same holds for the other nested lists.
        /// </summary>
        [Ignore]
        [JsonProperty("emails")]
        [ModelAninhado(typeof(Email), "ClienteID")]
        public List<Email> Emails { get; set; }

        [Ignore]
        [JsonProperty("telefones")]
        [ModelAninhado(typeof(Telefone), "ClienteID")]
        public List<Telefone> Telefones { get; set; }

        [Ignore]
        [JsonProperty("contatos")]
        [ModelAninhado(typeof(Contato), "ClienteID")]
        public List<Contato> Contatos { get; set; }

        [Column("rua")]
        [JsonProperty("rua")]
        public string Rua { get; set; }
        
        [Column("numero")]
        [JsonProperty("numero")]
        public string Numero { get; set; }

        /// <summary>
        /// Rua is trimmed, and Numero is added after a comma only when not blank. For example, Rua
        /// " Av. Brasil " with Numero "100" gives "Av. Brasil, 100", and Numero null gives "Av.
        /// Brasil". Rua null with Numero "100" gives ", 100".
        /// </summary>
        public string Endereco
        {
            get {
                var endereco = new StringBuilder("");
                if (Rua != null) {
                        endereco.Append(Rua.Trim());
                }
                if (!string.IsNullOrWhiteSpace(Numero)) {
                    endereco.Append(", " + Numero);
                }
                return endereco.ToString();
            }
        }

        [Column("complemento")]
        [JsonProperty("complemento")]
        public string Complemento { get; set; }

        [Column("cep")]
        [JsonProperty("cep")]
        public string CEP { get; set; }

        [Column("bairro")][Collation("NOCASE")]
        [JsonProperty("bairro")]
        public string Bairro { get; set; }

        [Column("cidade")][Collation("NOCASE")]
        [JsonProperty("cidade")]
        public string Cidade { get; set; }

        [Column("cidade_pesquisavel")][Collation("NOCASE")]
        public string CidadePesquisavel { get; set; }

        [Column("estado")]
        [JsonProperty("estado")]
        public string Estado { get; set; }

        [Column("observacao")]
        [JsonProperty("observacao")]
        public string Observacao { get; set; }

        /// <summary>
        /// Salvar sets this to the local DateTime.Now only on insert (ID 0); otherwise it keeps the
        /// loaded or synced value.
        /// </summary>
        [Column("data_cadastro")]
        [JsonProperty("data_cadastro")]
        public DateTime DataCadastro { get; set; }

        /// <summary>
        /// Soft-delete flag. The searches and ExisteCpfCnpj skip rows that have it set, and
        /// ExcluirCliente sets it instead of removing the row.
        /// </summary>
        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("rede_id")]
        [JsonProperty("rede_id")]
        [ReferenciaModel(typeof(RedeDeClientes))]
        public int? RedeID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("excecao_fiscal_id")]
        [JsonProperty("excecao_fiscal_id")]
        [ReferenciaModel(typeof(ExcecaoFiscal))]
        public int? ExcecaoFiscalID { get; set; }

        [Column("segmento_id")]
        [JsonProperty("segmento_id")]
        [ReferenciaModel(typeof(SegmentacaoClientes))]
        public int? SegmentoId { get; set; }

        [Column("bloqueado")]
        [JsonProperty("bloqueado")]
        public bool Bloqueado { get; set; }

        [Column("motivo_bloqueio_id")]
        [JsonProperty("motivo_bloqueio_id")]
        [ReferenciaModel(typeof(MotivoBloqueioCliente))]
        public int? MotivoBloqueioId { get; set; }

        [Ignore]
        [JsonProperty("enderecos_adicionais")]
        [ModelAninhado(typeof(EnderecoAdicional), "ClienteID")]
        public List<EnderecoAdicional> EnderecosAdicionais { get; set; }

        /// <summary>
        /// This and DescricaoMotivoBloqueio have no JsonProperty, so sync neither sends nor fills
        /// them.
        /// </summary>
        public StatusTitulosAbertosDoCliente StatusTitulosDoCliente { get; set; }
        
        public string DescricaoMotivoBloqueio { get; set; }

        public override void Salvar()
        {
            var inseriuCliente = false;
            // ID 0 marks an object not yet stored. The flag is captured before base.Salvar so that
            // the link below is created only on insert.
            if (ID == 0)
            {
                DataCadastro = DateTime.Now;
                inseriuCliente = true;
            }

            // The searchable fields come first because PopularCamposOrdenaveis reads
            // NomeFantasiaPesquisavel. Both must run before base.Salvar so the derived columns are
            // written with the row.
            PopularCamposPesquisaveis();
            PopularCamposOrdenaveis();

            base.Salvar();

            // The logged collaborator is read on every save, including updates, though only
            // inserts use it.
            var colaboradorLogado = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            // A collaborator with BloquearClientes only finds clients linked to them with liberado
            // set, as the restricted search in ClienteGatewaySQLite shows. This link keeps the new
            // client visible to the collaborator who created it.
            if (inseriuCliente && colaboradorLogado.BloquearClientes) {
                new ColaboradorCliente {
                    ClienteID = ID,
                    ColaboradorID = Sessao.sessao.ColaboradorId,
                    Liberado = true,
                    EmpresaID = Sessao.sessao.EmpresaLogada.ID
                }.Salvar();
            }
        }

        /// <summary>
        /// Synced items get the same derived columns here, since the JSON carries none of them.
        /// </summary>
        public override void OnAntesSalvarItemQueVeioDaSincronizacao()
        {
            PopularCamposPesquisaveis();
            PopularCamposOrdenaveis();
            base.OnAntesSalvarItemQueVeioDaSincronizacao();
        }

        public void PopularCamposPesquisaveis()
        {
            // The same normalization is applied to the search text in ClienteGatewaySQLite.Buscar.
            NomeFantasiaPesquisavel = PadronizarTextoPesquisavelUseCase.Executar(NomeFantasia);
            RazaoSocialPesquisavel = PadronizarTextoPesquisavelUseCase.Executar(RazaoSocial);
            CidadePesquisavel = PadronizarTextoPesquisavelUseCase.Executar(Cidade);
        }

        public void PopularCamposOrdenaveis()
        {
            // Falls back to RazaoSocialPesquisavel when NomeFantasiaPesquisavel is null or empty.
            // It reads the searchable fields, so PopularCamposPesquisaveis must run before it.
            NomeOrdenavel = !string.IsNullOrEmpty(NomeFantasiaPesquisavel) ? NomeFantasiaPesquisavel : RazaoSocialPesquisavel;
        }

        /// <summary>
        /// True when another non-deleted client has exactly this document. Passing the client's own
        /// ID excludes its own row; a new client passing 0 is compared against every row whose ID
        /// is not 0.
        /// </summary>
        public static bool ExisteCpfCnpj(int id, string documento)
        {
            return bd.database.Table<Cliente>().Any(c => c.CNPJ == documento && !c.Excluido && c.ID != id);
        }

        public override string ToString()
        {
            // A NomeFantasia made only of whitespace counts as missing, and RazaoSocial is shown
            // instead.
            if (string.IsNullOrWhiteSpace(NomeFantasia))
                return RazaoSocial;
            return NomeFantasia;
        }

        #region ICliente

        public string Nome => ToString();
        /// <summary>
        /// Backing caches for PrimeiroTelefone and PrimeiroEmail; the search query fills them
        /// through the columns aliased with those property names.
        /// </summary>
        private string _primeiroTelefone;
        private string _primeiroEmail;

        public string NomeSecundario
        {
            get
            {
                // Returns blank only when the main name fell back to RazaoSocial and NomeFantasia
                // differs from it. With RazaoSocial "ACME": NomeFantasia "" gives "", NomeFantasia
                // "Loja" gives "ACME", and NomeFantasia "ACME" also gives "ACME".
                if (ToString() == RazaoSocial && NomeFantasia != RazaoSocial)
                    return string.Empty;
                else
                    return RazaoSocial;
            }
        }

        public string PrimeiroTelefone {
            get {
                // Recomputed only while the cache is blank. A value set by a query, or computed
                // once, stays even if Telefones changes later; with no phones it stays null and is
                // retried on the next read.
                if(string.IsNullOrWhiteSpace(_primeiroTelefone))
                    _primeiroTelefone = Telefones.Count > 0 ? Telefones.FirstOrDefault().Numero : null;
                return _primeiroTelefone;
            }
            set{
                _primeiroTelefone = value;
            }
        }

        public string PrimeiroEmail
        {
            get
            {
                // Same caching rule as PrimeiroTelefone, applied to the first entry of Emails.
                if(string.IsNullOrWhiteSpace(_primeiroEmail))
                    _primeiroEmail = Emails.Count > 0 ? Emails.FirstOrDefault().Email_ : null;
                return _primeiroEmail;
            }
            set{
                _primeiroEmail = value;
            }
        }

        public string CidadeEstado
        {
            get
            {
                var todas = new List<string>();
                if (!string.IsNullOrWhiteSpace(Cidade))
                    todas.Add(Cidade);
                // Estado is used as a key in Formatacao.estados, and the matching Value is what
                // gets shown. Blank parts are skipped, so Cidade "Campinas" with a blank Estado
                // gives just "Campinas".
                if (!string.IsNullOrWhiteSpace(Estado))
                    todas.Add(Formatacao.estados.Find(kvp => kvp.Key == Estado).Value);

                return string.Join(", ", todas);
            }
        }

        public bool IsPessoaFisica
        {
            // Exact, case-sensitive match; "f", an empty string or any other Tipo gives false.
            get { return Tipo == "F"; }
        }

        #endregion
    }
}
