/*
 * Product create/edit screen for one representada, chosen by the integer extra under
 * ChaveParametroRepresentadaId. ConfigurarCampos looks up the representada and its active price
 * tables, builds the fields with their validations, and adds one price row per table of type "P"
 * to _camposTabelasPreco. CarregarDados and SalvarRegistro use those fields, so ConfigurarCampos
 * must run first. Saving copies the trimmed and rounded field values into the Produto and passes
 * one ProdutoTabelaPreco per "P" table to Salvar. Deletion is a soft delete, allowed by
 * PermiteExcluir.
 */
using Android.App;
using System.Collections.Generic;
using Core.Infraestrutura.Database;
using Core.CasasDecimais;
using Core.Infraestrutura.Validacao;
using Core.Produtos;
using System.Linq;
using Android.Views;
using Core.TabelasDePreco;
using Core.Representadas;
using Google.Android.Material.TextField;
using Android.Content.PM;
using Core.Administrativo.RecursosBeta;
using Core.Colaboradores;
using Android.Widget;
using Core.Infraestrutura.Utils;
using App.Droid.Utils;

namespace App.Droid.Produtos
{
    [Activity(Label = "EdicaoProduto", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class EdicaoProduto : EdicaoActivity<Produto>
    {

        /// <summary>
        /// Intent extra key for the representada ID; both ConfigurarCampos and SalvarRegistro read
        /// it with a default of 0.
        /// </summary>
        public const string ChaveParametroRepresentadaId = "RepresentadaID";

        Representada _representada;
        /// <summary>
        /// Active price tables of the representada, loaded once in ConfigurarCampos and walked
        /// again by load and save with the same "P" filter.
        /// </summary>
        List<ITabelaPreco> _tabelasPreco;

        EditText _nome, _codigo;
        LinearLayout _painelPrecos;
        EditText _precoTabela;
        /// <summary>
        /// Price field per price table ID, filled only for tables of type "P", so the lookups in
        /// CarregarDados and SalvarRegistro use the same set of keys.
        /// </summary>
        Dictionary<int, EditText> _camposTabelasPreco;
        EditText _ipi;
        EditText campoAliquotaSt;
        EditText _unidade, _infoAdicionais;

        protected override int BuscarLayout() => Resource.Layout.EdicaoProdutoLayout;

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.edicao_produto, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        protected override void ConfigurarCampos()
        {
            Title = "Novo Produto";

            _representada = MobileBD.bd.GetItem<Representada>(Intent.GetIntExtra(ChaveParametroRepresentadaId, 0));

            // Sets the representada on the record before the price tables are fetched, because the
            // next query filters by registro.RepresentadaID.
            registro.RepresentadaID = _representada.ID;

            var _tabelaPrecoGateway = new Core.TabelasDePreco.TabelaPrecoGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);

            _tabelasPreco = _tabelaPrecoGateway.BuscarAtivas(registro.RepresentadaID).ToList();

            _nome = FindViewById<EditText>(Resource.Id.etxtNome);
            CampoTexto(_nome, new ValidacaoObrigatorio(), new ValidacaoTexto { TamanhoMaximo = 100 });

            _codigo = FindViewById<EditText>(Resource.Id.etxtCodigo);
            CampoTexto(_codigo, new ValidacaoTexto { TamanhoMaximo = 50 });

            _painelPrecos = FindViewById<LinearLayout>(Resource.Id.lnProdutoPrecos);
            // The base table price row is added before the per-table rows, so it comes first in
            // the price panel.
            _precoTabela = AdicionarPrecoTabela(Resources.GetString(Resource.String.preco_tabela));

            _camposTabelasPreco = new Dictionary<int, EditText>();

            foreach (ITabelaPreco tabelaPreco in _tabelasPreco)
            {
                // Only tables of type "P" get an editable price row; other types get no field and
                // are skipped everywhere else.
                if (tabelaPreco.Tipo == "P")
                {
                    _camposTabelasPreco[tabelaPreco.ID] = AdicionarPrecoTabela(tabelaPreco.Nome);
                }
            }

            _ipi = FindViewById<EditText>(Resource.Id.etxtIPI);

            campoAliquotaSt = FindViewById<EditText>(Resource.Id.etxtST);

            var acessoRecursoBeta = new AcessoRecursoBetaGateway(Sessao.sessao.EmpresaLogada.ID);

            // The ST field is hidden when the logged-in company has access to the "Configuracao
            // ST" beta feature; its value is still loaded and saved.
            if (acessoRecursoBeta.TemAcessoARecurso("Configuracao ST"))
            {
                var layoutCampoSt = FindViewById<TextInputLayout>(Resource.Id.textFieldSt);

                layoutCampoSt.Visibility = ViewStates.Gone;
            }

            var configuracoesDoCampoIpi = CamposDoProduto.AliquotaIpi.ObterConfiguracoes();

            var configuracoesDoCampoSt = CamposDoProduto.St.ObterConfiguracoes();

            // IPI and ST limits come from each field's own configuration, so the validation range
            // follows CamposDoProduto rather than fixed numbers.
            AplicarMascaraDecimal(CamposEnum.AliquotaIpi, _ipi, new ValidacaoDecimal
            {
                ValorMinimo = configuracoesDoCampoIpi.ValorMinimo,
                ValorMaximo = configuracoesDoCampoIpi.ValorMaximo
            });

            AplicarMascaraDecimal(CamposEnum.St, campoAliquotaSt, new ValidacaoDecimal
            {
                ValorMinimo = configuracoesDoCampoSt.ValorMinimo,
                ValorMaximo = configuracoesDoCampoSt.ValorMaximo
            });

            _unidade = FindViewById<EditText>(Resource.Id.etxtUnidade);
            CampoTexto(_unidade, new ValidacaoTexto { TamanhoMaximo = 10 });

            _infoAdicionais = FindViewById<EditText>(Resource.Id.etxtObservacao);
            CampoTextoLongo(_infoAdicionais, new ValidacaoTexto { TamanhoMaximo = 500 });
        }

        /// <summary>
        /// Inflates a name and price row, masks its EditText as a required decimal, appends the row
        /// to _painelPrecos and returns the EditText so callers can keep a reference to it.
        /// </summary>
        protected EditText AdicionarPrecoTabela(string nome)
        {
            LinearLayout valoresAdicionar = LayoutInflater.Inflate(Resource.Layout.linha_produto_preco, null) as LinearLayout;
            (valoresAdicionar.FindViewById(Resource.Id.txtNomeTabelaProduto) as TextView).Text = nome;

            EditText valor = (valoresAdicionar.FindViewById(Resource.Id.etxt_Preco) as EditText);
            valor.SetSingleLine(true);

            AplicarMascaraDecimal(CamposEnum.PrecoTabela, valor, new ValidacaoObrigatorio(), new ValidacaoDecimal());
            _painelPrecos.AddView(valoresAdicionar);

            return valor;
        }

        protected override void CarregarDados(Produto produto)
        {
            // A new product has ID 0 and keeps the "Novo Produto" title; an existing product's
            // name becomes the title.
            if (produto.ID != 0)
            {
                Title = produto.Nome;
            }

            _nome.Text = produto.Nome;
            _codigo.Text = produto.Codigo;

            _precoTabela.Text = CamposDoProduto.PrecoTabela.Apresentar(produto.PrecoTabela);

            foreach (ITabelaPreco tabelaPreco in _tabelasPreco)
            {
                if (tabelaPreco.Tipo != "P")
                {
                    continue;
                }

                var campo = _camposTabelasPreco[tabelaPreco.ID];

                // Each table's price is read from the table itself for this product and shown in
                // the same format as the base price.
                decimal preco = tabelaPreco.BuscarPrecoProduto(produto);

                campo.Text = CamposDoProduto.PrecoTabela.Apresentar(preco);
            }

            _ipi.Text = CamposDoProduto.AliquotaIpi.Apresentar(produto.IPI);

            campoAliquotaSt.Text = CamposDoProduto.St.Apresentar(produto.ST);

            _unidade.Text = produto.Unidade;
            _infoAdicionais.Text = produto.Observacao;
        }

        protected override void SalvarRegistro(Produto produto)
        {
            produto.IsNovoRegistro();

            produto.Nome = _nome.Text.Trim();
            produto.Codigo = _codigo.Text.Trim();

            // Text fields are converted with the field's Arredondar, so the stored value uses that
            // field's decimal places.
            produto.PrecoTabela = CamposDoProduto.PrecoTabela.Arredondar(_precoTabela.Text);

            produto.IPI = CamposDoProduto.AliquotaIpi.Arredondar(_ipi.Text);

            produto.ST = CamposDoProduto.St.Arredondar(campoAliquotaSt.Text);

            produto.Unidade = _unidade.Text.Trim();
            produto.Observacao = _infoAdicionais.Text.Trim();

            produto.RepresentadaID = Intent.GetIntExtra(ChaveParametroRepresentadaId, 0);
            produto.EmpresaID = Sessao.sessao.EmpresaLogada.ID;

            List<ProdutoTabelaPreco> tabelasPreco = new List<ProdutoTabelaPreco>();

            foreach (ITabelaPreco tabela in _tabelasPreco)
            {
                if (tabela.Tipo != "P")
                {
                    continue;
                }

                var preco = _camposTabelasPreco[tabela.ID];

                // Reuses the existing non-deleted link for this product, table and company when
                // one exists, so saving again updates that row; otherwise a new link is created.
                ProdutoTabelaPreco tabelaPreco = MobileBD.bd.database.Table<ProdutoTabelaPreco>()
                    .Where(p => !p.Excluido && p.ProdutoID == produto.ID && p.TabelaPrecoID == tabela.ID && p.EmpresaID == Sessao.sessao.EmpresaLogada.ID)
                    .FirstOrDefault() ?? new ProdutoTabelaPreco();

                tabelaPreco.ProdutoID = registro.ID;
                tabelaPreco.TabelaPrecoID = tabela.ID;
                tabelaPreco.Preco = CamposDoProduto.PrecoTabela.Arredondar(preco.Text);
                tabelaPreco.EmpresaID = Sessao.sessao.EmpresaLogada.ID;

                tabelasPreco.Add(tabelaPreco);
            }

            // The product is saved together with the collected table prices in a single call.
            produto.Salvar(tabelasPreco);
        }

        /// <summary>
        /// Only an administrator collaborator may delete; when an integration configuration exists,
        /// AlterarProdutos must also be true. For example, an administrator with an integration
        /// whose AlterarProdutos is false gets false.
        /// </summary>
        protected override bool PermiteExcluir(Produto produto)
        {
            var colaboradorGateway = ColaboradorGatewaySQLiteFactory.Make();

            var colaborador = colaboradorGateway.BuscarPorId(Sessao.sessao.ColaboradorId);

            var permiteExcluir = colaborador.Administrador;

            if (Sessao.sessao.ConfiguracaoIntegracao is not null)
            {
                permiteExcluir = permiteExcluir && Sessao.sessao.ConfiguracaoIntegracao.AlterarProdutos;
            }

            return permiteExcluir;
        }

        /// <summary>
        /// Marks the product as excluded and saves it, so the row is kept and not removed.
        /// </summary>
        protected override void ExcluirRegistro(Produto produto)
        {
            produto.Excluido = true;
            produto.Salvar();
        }
    }
}
