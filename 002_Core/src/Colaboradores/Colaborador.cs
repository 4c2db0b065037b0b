/*
 * Maps a staff member to the vendas_colaborador SQLite table and to JSON. Opt-in serialization
 * sends only the members marked with JsonProperty, under the same snake_case names as the columns.
 * ColaboradorGatewaySQLite reads these rows filtered by EmpresaID and Excluido, and caches single
 * lookups by ID. Salvar drops that cache before persisting, so a saved change is not hidden behind
 * a stale cached copy.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Colaboradores
{
    [Table("vendas_colaborador")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Colaborador : ModelBase, IColaborador
    {
        /// <summary>
        /// Text fields start as empty strings, so ToString, the gateway's name sorting and email
        /// comparisons do not meet null on a fresh object. AssinaturaEmail is not set here and
        /// stays null.
        /// </summary>
        public Colaborador()
        {
            Nome = string.Empty;
            Email = string.Empty;
            Telefone = string.Empty;
            Login = string.Empty;
        }

        /// <summary>
        /// Este método foi criado para facilitar a migração para multicontas, pois para esta comparação não é mais o EmpresaID, e sim ContaID
        /// </summary>
        public int ContaID
        {
            get
            {
                return EmpresaID;
            }
        }

        /// <summary>
        /// NOCASE collation makes SQLite compare and order this column without regard to ASCII
        /// letter case, which also governs the SQL OrderBy on Nome in the gateway.
        /// </summary>
        [Column("nome")]
        [Collation("NOCASE")]
        [JsonProperty("nome")]
        public string Nome { get; set; }

        /// <summary>
        /// Also NOCASE, so the equality test that BuscarPorEmail sends to SQLite ignores ASCII
        /// case.
        /// </summary>
        [Column("email")]
        [Collation("NOCASE")]
        [JsonProperty("email")]
        public string Email { get; set; }

        [Column("telefone")]
        [JsonProperty("telefone")]
        public string Telefone { get; set; }

        [Column("login")]
        [JsonProperty("login")]
        public string Login { get; set; }

        [Column("administrador")]
        [JsonProperty("administrador")]
        public bool Administrador { get; set; }

        [Column("responsavel")]
        [JsonProperty("responsavel")]
        public bool Responsavel { get; set; }

        /// <summary>
        /// Soft-delete flag: rows stay in the table, and the gateway's listing and email queries
        /// leave out rows marked true. BuscarPorId and the single-column lookups do not check it.
        /// </summary>
        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("usuario_id")]
        [JsonProperty("usuario_id")]
        public int UsuarioID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("bloquear_clientes")]
        [JsonProperty("bloquear_clientes")]
        public bool BloquearClientes { get; set; }

        [Column("assinatura_email")]
        [JsonProperty("assinatura_email")]
        public string AssinaturaEmail { get; set; }

        [Column("guiaandroid_iniciar_pedido")]
        [JsonProperty("guiaandroid_iniciar_pedido")]
        public bool GuiaAndroidIniciarPedido { get; set; }

        [Column("guiaandroid_selecionar_cliente")]
        [JsonProperty("guiaandroid_selecionar_cliente")]
        public bool GuiaAndroidSelecionarCliente { get; set; }

        [Column("guiaandroid_selecionar_representada")]
        [JsonProperty("guiaandroid_selecionar_representada")]
        public bool GuiaAndroidSelecionarRepresentada { get; set; }

        [Column("guiaandroid_abrir_catalogo")]
        [JsonProperty("guiaandroid_abrir_catalogo")]
        public bool GuiaAndroidAbrirCatalogo { get; set; }

        [Column("guiaandroid_enviar_email")]
        [JsonProperty("guiaandroid_enviar_email")]
        public bool GuiaAndroidEnviarEmail { get; set; }

        [Column("guiaandroid_adicionar_item_catalogo")]
        [JsonProperty("guiaandroid_adicionar_item_catalogo")]
        public bool GuiaAndroidAdicionarItemCatalogo { get; set; }

        [Column("guiaandroid_slide_catalogo")]
        [JsonProperty("guiaandroid_slide_catalogo")]
        public bool GuiaAndroidSlideCatalogo { get; set; }

        [Column("guiaandroid_acessar_online")]
        [JsonProperty("guiaandroid_acessar_online")]
        public bool GuiaAndroidAcessarOnline { get; set; }

        /// <summary>
        /// Falls back to an empty string when Nome was set to null, because the gateway trims this
        /// value and sorts on it.
        /// </summary>
        public override string ToString() => Nome ?? string.Empty;

        public override void Salvar()
        {
            // The cache is cleared before base.Salvar, so a later BuscarPorId reads the row again
            // instead of returning the copy cached before this save.
            Cached.Clear(ColaboradorGatewaySQLite.ChaveDoCacheObterPorId);
            base.Salvar();
        }
    }
}
