/*
 * Shows the details of one product, found by the "ProdutoID" extra: plain fields, price tables,
 * colour and size grids, variations of V3-grid products and the main image. AtualizarDados reloads
 * everything from the local database and fills the views. For V3 products it loads the variations
 * on a background task, shows at most five rows and sums their stock. Each variation row expands
 * lazily, and its details are built only once per variation id. Editing goes through an activity
 * result launcher registered in OnCreate, and an Ok result reloads the screen. Fields such as
 * _variacoes, _tabelasPreco and _representada are shared between the refresh and the click
 * handlers, so those handlers depend on AtualizarDados having run.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using App.Droid.Produtos.VerMaisProdutosGradeV3;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Database;
using Core.Pedidos.Modelo.Helpers;
using Core.Produtos;
using Core.Produtos.Grades.V3;
using Core.Produtos.Grades.V3.Gateways;
using Core.Produtos.Grades;
using Core.Produtos.Imagens;
using Core.Representadas;
using Core.TabelasDePreco;
using Core.CasasDecimais;
using Core.Impostos.NCMs;
using Core;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;

namespace App.Droid.Produtos
{
    [Activity(Label = "Detalhe do Produto", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
	public class DetalheProduto : Utils.DetalheActivity
	{
		/// <summary>
		/// Starts EdicaoProduto; its result is delivered to OnActivityResultEdicaoProduto.
		/// </summary>
		private AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherEdicaoProduto;

		public DetalheProduto() { }

		private Produto _produto;
		private Representada _representada;

		private LinearLayout _painelGradeCores;
		private LinearLayout _painelGradeTamanhos;
		private LinearLayout _gradesCores;
		private LinearLayout _gradesTamanhos;

		/// <summary>
		/// Price tables available to the product's representative, loaded on each refresh; used by
		/// the fixed price panel and by the per-variation prices.
		/// </summary>
		private IEnumerable<ITabelaPreco> _tabelasPreco;
		/// <summary>
		/// Variation products of a V3-grid product, filled by ObterVariacoes and read by the stock
		/// total, the "see more" button and the rows.
		/// </summary>
		private List<Produto> _variacoes;
		private IProdutoGradeSnapshotGateway _produtoGradeSnapshotGateway;
		private IProdutoGateway _produtoGateway;

		private TextView _txvQuandidadeVariacoes;
		private Button _btnGradeV3VerMais;
		private LinearLayout _painelGradeV3VerMais;
		private LinearLayout _painelItensGradeV3;

		private View _painelDaImagem;
		private LinearLayout _painelGradeV3;
		/// <summary>
		/// Ids of variations whose detail panel is already filled, so closing and reopening a row
		/// does not add duplicate lines.
		/// </summary>
		private List<int> _produtosDetalhesCarregados = new List<int>();

		/// <summary>
		/// Overwritten for every row built; each row keeps its own closure through its event
		/// subscriptions.
		/// </summary>
		private EventHandler _itemViewOnClick;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Registered during OnCreate because AndroidX requires result launchers to be
			// registered before the activity is started.
			RegistrarCallbacksActivityResultLauncher();
			_painelGradeV3            = FindViewById<LinearLayout>(Resource.Id.PainelGradeV3);
			_txvQuandidadeVariacoes   = FindViewById<TextView>(Resource.Id.TxvQuandidadeVariacoes);
			_btnGradeV3VerMais        = FindViewById<Button>(Resource.Id.BtnGradeV3VerMais);
			_painelGradeV3VerMais     = FindViewById<LinearLayout>(Resource.Id.PainelGradeV3VerMais);
			_painelItensGradeV3       = FindViewById<LinearLayout>(Resource.Id.PainelItensGradeV3);
			_painelDaImagem           = FindViewById<View>(Resource.Id.painel_da_imagem);

			_btnGradeV3VerMais.Click += (_, _) =>
			                            {
				                            var i = new Intent(Application.Context, typeof(VerMaisProdutosGradeV3Activity));

				                            // Data reaches the next activity through static
				                            // properties, not extras, so it sees whatever the last
				                            // refresh loaded; null price tables become an empty
				                            // list.
				                            VerMaisProdutosGradeV3Activity.ProdutosParaVisualizacao = _variacoes;
				                            VerMaisProdutosGradeV3Activity.ControlaEstoque          = _representada.ControlarEstoque;
				                            VerMaisProdutosGradeV3Activity.TabelaPrecos             = _tabelasPreco?.ToList() ?? new List<ITabelaPreco>(0);

				                            StartActivity(i);
			                            };
		}

		private void RegistrarCallbacksActivityResultLauncher()
		{
			_activityResultLauncherEdicaoProduto = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoProduto);
		}

		protected override int BuscarLayout()
		{
			return Resource.Layout.detalhe_produto;
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.menu_detalhe_editar, menu);

			var btnEditar = menu.FindItem(Resource.Id.BtnEditar);
			// The null check covers a menu without the edit item; otherwise the item is hidden
			// whenever PermiteEditar refuses.
			if (btnEditar != null && !PermiteEditar())
			{
				btnEditar.SetVisible(false);
			}

			return base.OnCreateOptionsMenu(menu);
		}

		protected override bool PermiteEditar()
		{
			// Starts permissive and ANDs in each condition. Example: with an integration
			// configuration whose AlterarProdutos is false, the result is false even for an
			// administrator.
			bool editarProduto = true;
			
			if (Sessao.sessao.ConfiguracaoIntegracao != null)
			{
				editarProduto &= Sessao.sessao.ConfiguracaoIntegracao.AlterarProdutos;
			}

			var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);

			editarProduto &= colaborador.Administrador;

			// Products using grid V3 are never editable here, whatever the other checks gave.
			if (_produto.UsaGradeV3())
			{
				return false;
			}

			return editarProduto;
		}

		protected override void EditarRegistro()
		{
			var i = new Intent(this, typeof(EdicaoProduto));
			i.PutExtra("RegistroID", _produto.ID);
			i.PutExtra("RepresentadaID", _representada.ID);
			_activityResultLauncherEdicaoProduto.Launch(i);
		}

		protected override async Task AtualizarDados()
		{
			// Both the product and its representative are re-read on every refresh, so changes
			// saved by the edit screen appear.
			_produto = MobileBD.bd.GetItem<Produto>(Intent.GetIntExtra("ProdutoID", 0));
			_representada = MobileBD.bd.GetItem<Core.Representadas.Representada>(_produto.RepresentadaID);
			var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
			// The available price tables depend on the logged company and on the collaborator.
			var usecase = ListarTabelasDePrecoParaProdutosUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, colaborador);
			_tabelasPreco = usecase.Executar(_representada.ID);

			DefinirTitulo(_produto.Nome);

			PopularCampo(_produto.Codigo, Resource.Id.TxvCodigo, Resource.Id.PainelCodigo);
			PopularCampo(_produto.Nome, Resource.Id.TxvNome, Resource.Id.PainelNome);
			// Weight and multiple are populated only when present; a weight of 2.5 is shown as
			// "2.5Kg".
			if (_produto.PesoBruto is not null) PopularCampo($"{_produto.PesoBruto}Kg", Resource.Id.TxvPesoBruto, Resource.Id.PainelPesoBruto);
			PopularCampo(_produto.Unidade, Resource.Id.TxvUnidade, Resource.Id.PainelUnidade);
			if (_produto.Multiplo is not null) PopularCampo(_produto.Multiplo.ToString(), Resource.Id.TxvMultiplo, Resource.Id.PainelMultiplo);
			if (_produto.NCMID != null)
			{
				var ncm = new NCMGatewaySQLite().ObterCodigoNCMPorID(_produto.NCMID.Value);
				PopularCampo(ncm, Resource.Id.TxvNcm, Resource.Id.PainelNcm);
			}

			PopularCampo(Core.Infraestrutura.Utils.Formatacao.TipoMoeda(_produto.Moeda), Resource.Id.TxvMoeda, Resource.Id.PainelMoeda);

			// Only administrators see the commission; for everyone else the formatter receives
			// null.
			var comissao = colaborador.Administrador ? _produto.Comissao : null;
			PopularCampo(ApresentarPorcentagemComSimbolo.Executar(comissao, 2), Resource.Id.TxvComissao, Resource.Id.PainelComissao);


			// A TipoIPI of "P", in any case, shows the IPI with a symbol; any other value shows it
			// as an amount in the product's currency.
			if (_produto.TipoIPI.Equals("P", StringComparison.InvariantCultureIgnoreCase))
				PopularCampo(CamposDoProduto.AliquotaIpi.ApresentarComSimbolo(_produto.IPI), Resource.Id.TxvIpi, Resource.Id.PainelIpi);
			else
				PopularCampo(CamposDoProduto.ValorIpi.ApresentarComMoeda(_produto.IPI, _produto.Moeda), Resource.Id.TxvIpi, Resource.Id.PainelIpi);

			PopularCampo(CamposDoProduto.St.ApresentarComSimbolo(_produto.ST), Resource.Id.TxvSt, Resource.Id.PainelSt);
			// For V3 products this field is filled later by CalcularEstoqueTotalDasVariacoes; an
			// empty string is shown when the representative does not control stock.
			if (!_produto.UsaGradeV3())
			{
				PopularCampo(_representada.ControlarEstoque ? CamposDoProduto.SaldoDeEstoque.Apresentar(_produto.SaldoEstoqueAjustado) : string.Empty, Resource.Id.TxvEstoque, Resource.Id.PainelEstoque);
			}
			PopularCampo(_produto.Observacao, Resource.Id.TxvObs, Resource.Id.PainelObs);

			//Tabelas de preço
			PreencherTabelaPrecos();

			//Grades
			_gradesCores = FindViewById<LinearLayout>(Resource.Id.gradesCores);
			_gradesTamanhos = FindViewById<LinearLayout>(Resource.Id.gradesTamanhos);
			_painelGradeCores = FindViewById<LinearLayout>(Resource.Id.PainelGradeCores);
			_painelGradeTamanhos = FindViewById<LinearLayout>(Resource.Id.PainelGradeTamanhos);

			// The containers are cleared before rebuilding so that repeated refreshes do not stack
			// duplicate rows.
			_gradesCores.RemoveAllViews();
			if (_produto.GradesCores != null)
			{
				_painelGradeCores.Visibility = ViewStates.Visible;

				foreach (var item in _produto.GradesCores)
				{
					LinearLayout child = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.detalhe_grade, null);
					child.FindViewById<TextView>(Resource.Id.txvItemGrade).Text = item.Texto;

					LinearLayout container = child.FindViewById<LinearLayout>(Resource.Id.corContainer);
					ImageView view = container.FindViewById<ImageView>(Resource.Id.viwCor);

					// An empty Cor skips the swatch, null gives white, and any other value becomes
					// opaque ARGB; for example "FF0000" becomes "#FFFF0000".
					if (item.Cor != string.Empty)
					{
						view.SetBackgroundColor(string.IsNullOrEmpty(item.Cor) ? Android.Graphics.Color.ParseColor("#FFFFFFFF") : Android.Graphics.Color.ParseColor("#FF" + item.Cor));
						container.Visibility = ViewStates.Visible;
					}

					// Everything up to the first comma is dropped, as in a data URI prefix; with
					// no comma IndexOf returns -1, so the whole string is decoded. The texture
					// image replaces the colour, on a white background.
					if (!string.IsNullOrEmpty(item.ImagemTexturaBase64))
					{
						var arrayTextura = Convert.FromBase64String(item.ImagemTexturaBase64.Substring(item.ImagemTexturaBase64.IndexOf(",") + 1));
						var bitmapTextura = Android.Graphics.BitmapFactory.DecodeByteArray(arrayTextura, 0, arrayTextura.Length);

						view.SetImageBitmap(bitmapTextura);
						view.SetBackgroundColor(Android.Graphics.Color.White);
					}
					_gradesCores.AddView(child);
				}
			}
			else
			{
				_painelGradeCores.Visibility = ViewStates.Gone;
			}

			_gradesTamanhos.RemoveAllViews();
			if (_produto.GradesTamanhos != null)
			{
				_painelGradeTamanhos.Visibility = ViewStates.Visible;

				var textView = new TextView(this)
							   {
								   TextAlignment = TextAlignment.TextStart,
								   Gravity = GravityFlags.Left
							   };
				textView.SetTextAppearance(Resource.Style.detalhe_tamanho);
				// All size labels go into one text view, for example "P, M, G".
				string tamanhos = string.Join(", ", _produto.GradesTamanhos.Select(x => x.Texto));
				textView.Text = tamanhos;
				_gradesTamanhos.AddView(textView);
			}
			else
			{
				_painelGradeTamanhos.Visibility = ViewStates.Gone;
			}

			// The order matters: variations must be loaded before their stock can be summed.
			if (_produto.UsaGradeV3())
			{
				ConfigurarLayoutDeEdicaoGradeV3();
				await ObterVariacoes();
				CalcularEstoqueTotalDasVariacoes();
			}
			else
			{
				_painelGradeV3.Visibility = ViewStates.Gone;
			}

			await ConfigurarImagemDoProduto();
		}

		private void ConfigurarLayoutDeEdicaoGradeV3()
		{
			var consBtnEditarProduto = FindViewById<ConstraintLayout>(Resource.Id.consBtnEditarProduto);
			consBtnEditarProduto.Visibility = ViewStates.Visible;

			var txvTextoDeEdicao = FindViewById<TextView>(Resource.Id.txvTextoDeEdicao);
			txvTextoDeEdicao.Text = "Acesse o Peltaro pelo computador para editar o cadastro de um produto com variações.";
		}

		private async Task ObterVariacoes()
		{
			await AppTask.Run(() =>
			{
				// Gateways are created on first use and reused on later refreshes; the lookups run
				// inside AppTask.Run.
				_produtoGradeSnapshotGateway ??= ProdutoGradeSnapshotGatewaySQLiteFactory.Make();
				_produtoGateway              ??= ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);

				var snapshot = _produtoGradeSnapshotGateway.ObterPorProdutoId(_produto.ID);
				// When no snapshot exists, the id list is empty, so there are no variations and
				// the service is built with id 0.
				_variacoes = _produtoGateway.BuscarProdutosPorID(snapshot?.ProdutoGradesIds ?? new List<int>()).ToList();

				var produtoService = ProdutoServiceFactory.Make(snapshot?.ID ?? 0, Sessao.sessao.EmpresaLogada.ID, _representada.ID);
				foreach (var item in _variacoes)
				{
					item.NomeGrade = produtoService.ObterNome(item.ID);
				}
			});
			
			// "See more" appears only when there are more variations than the five rows shown
			// inline.
			_txvQuandidadeVariacoes.Text = $"{_variacoes.Count} opções";
			_painelGradeV3VerMais.Visibility = _variacoes.Count > 5 ? ViewStates.Visible : ViewStates.Gone;

			// Example: 8 variations give 5 rows with "see more" visible; 3 variations give 3 rows
			// with it hidden.
			var quantidade = _variacoes.Count > 5 ? 5 : _variacoes.Count;

			_painelItensGradeV3.RemoveAllViews();
			for (int i = 0; i < quantidade; i++)
			{
				var produtoVariacao = _variacoes[i];

				// Rows are built one after another, each awaiting its image path before being
				// added, so they keep the list order.
				View itemGradeView = await CriarItemGradeV3(produtoVariacao);

				_painelItensGradeV3.AddView(itemGradeView);
			}
		}

		private void CalcularEstoqueTotalDasVariacoes()
		{
			var estoque = _variacoes.Sum(i => i.SaldoEstoqueAjustado);
			PopularCampo(_representada.ControlarEstoque ? CamposDoProduto.SaldoDeEstoque.Apresentar(estoque) : string.Empty, Resource.Id.TxvEstoque, Resource.Id.PainelEstoque);
		}

		private async Task<View> CriarItemGradeV3(Produto produtoVariacao)
		{
			var itemGradeView = LayoutInflater.Inflate(Resource.Layout.item_grade_detalhe, _painelItensGradeV3, false);
			var btnExpandir = itemGradeView.FindViewById<ImageButton>(Resource.Id.btn_expandir);

			// With neither stock control nor specific prices there is nothing to expand into, so
			// the arrow is hidden; tapping the row still toggles the panel.
			if ((!_representada.ControlarEstoque)&&(!_produto.PrecosEspecificos))
            {
				btnExpandir.Visibility = ViewStates.Gone;
			}

			// The closure captures this row's view, button and variation, and both the row and the
			// button share it.
			_itemViewOnClick = async (_, _) =>
			{
				await ExibirDetalhesProdutoVariacao(itemGradeView, btnExpandir, produtoVariacao);
			};

			itemGradeView.Click += _itemViewOnClick;
			btnExpandir.Click += _itemViewOnClick;

			var txtNomeParaVariacaoGradeV3 = itemGradeView.FindViewById<TextView>(Resource.Id.txtNomeParaVariacaoGradeV3);
			txtNomeParaVariacaoGradeV3.Text = produtoVariacao.NomeGrade;

			CarregarCodigoDaVariacao(produtoVariacao, itemGradeView);
			await CarregarImagemDaVariacao(produtoVariacao, itemGradeView);

			return itemGradeView;
		}

		private void CarregarCodigoDaVariacao(Produto produtoVariacao, View itemGradeView)
		{
			var txvCodigo = itemGradeView.FindViewById<TextView>(Resource.Id.txvCodigoDaVariacaoEmDetalhePedido);

			// A blank variation code falls back to the parent product's code.
			if (!string.IsNullOrWhiteSpace(produtoVariacao.Codigo))
			{
				txvCodigo.Text = produtoVariacao.Codigo;
				return;
			}

			txvCodigo.Text = _produto.Codigo;
		}

		private async Task CarregarImagemDaVariacao(Produto produtoVariacao, View itemGradeView)
		{
			var caminhoDaImagem = await ObterCaminhoDaImagemDoProduto.ExecutarAsync(produtoVariacao.ID);
			var imagemView = itemGradeView.FindViewById<ImageView>(Resource.Id.imvImagemProdutoGradeV3);

			// A blank path leaves the row's image view as inflated.
			if (!string.IsNullOrWhiteSpace(caminhoDaImagem))
			{
				ImagemService.Make(this)
							 .Carregar(caminhoDaImagem)
							 .Em(imagemView);
			}
			
		}

		private async Task ExibirDetalhesProdutoVariacao(View itemGradeView, ImageButton btnExpandir, Produto produtoVariacao)
		{
			var painelGradeV3Detalhes = itemGradeView.FindViewById<LinearLayout>(Resource.Id.painelGradeV3_Detalhes);
			// Toggles the panel: a hidden panel is shown with the arrow rotated 180 degrees, and a
			// visible one is hidden with the arrow reset to 0.
			if (painelGradeV3Detalhes.Visibility == ViewStates.Gone)
			{
				// The progress view is looked up on the activity, not on the row, and is hidden
				// once the details are ready.
				var pgbGradeV3 = FindViewById<View>(Resource.Id.pgbGradeV3);
				painelGradeV3Detalhes.Visibility   = ViewStates.Visible;
				btnExpandir.Rotation               = 180;

				// The content is built only on the first opening for each variation id; later
				// openings just show the existing lines.
				if (!_produtosDetalhesCarregados.Contains(produtoVariacao.ID))
				{
					if (_representada.ControlarEstoque)
					{
						AdicionandoQuantidadeDoProdutoVariacao(produtoVariacao, painelGradeV3Detalhes);
					}

					// A blank separator line goes between the stock and price lines only when both
					// are added.
					if(DeveAdicionarSeparador())
                    {
						AdicionarItemDetalheVariacao(string.Empty, string.Empty, painelGradeV3Detalhes);
					}

					if (_produto.PrecosEspecificos)
					{
						await AdicionarTabelasDePreco(produtoVariacao, painelGradeV3Detalhes);

					}

					_produtosDetalhesCarregados.Add(produtoVariacao.ID);
				}

				pgbGradeV3.Visibility = ViewStates.Gone;
			}
			else
			{
				painelGradeV3Detalhes.Visibility = ViewStates.Gone;
				btnExpandir.Rotation = 0;
			}
		}

		/// <summary>
		/// True only when the stock line and the price lines will both be present.
		/// </summary>
		private bool DeveAdicionarSeparador()
        {
			var separador = false;

			separador = (_representada.ControlarEstoque) && (_produto.PrecosEspecificos);

			return separador; 
		}

		private async Task AdicionarTabelasDePreco(Produto produtoVariacao, LinearLayout painelGradeV3Detalhes)
		{
			// Prices are computed off the UI task first, then one line is added per table in
			// _tabelasPreco order, looked up by table id.
			var tabelasPrecoCalculadas = await ObterTabelasDePrecoCalculadas(produtoVariacao);

			foreach (var tabelaDePreco in _tabelasPreco)
			{
				decimal precoTabelaCalculado = tabelasPrecoCalculadas[tabelaDePreco.ID];
				var precoTabelaCalculadoApresentado = CamposDoProduto.PrecoTabela.ApresentarComMoeda(precoTabelaCalculado, _produto.Moeda);

				AdicionarItemDetalheVariacao(tabelaDePreco.Nome, precoTabelaCalculadoApresentado, painelGradeV3Detalhes);
			}
		}

		private async Task<Dictionary<int, decimal>> ObterTabelasDePrecoCalculadas(Produto produtoVariacao)
		{
			Dictionary<int, decimal> tabelasPrecoCalculadas = new Dictionary<int, decimal>();

			await AppTask.Run(() =>
			{
				foreach (var tabelaDePreco in _tabelasPreco)
				{
					decimal precoTabelaCalculado = tabelaDePreco.BuscarPrecoProduto(produtoVariacao);
					// The indexer overwrites on a duplicate table id instead of throwing, so the
					// last table with that id wins.
					tabelasPrecoCalculadas[tabelaDePreco.ID] = precoTabelaCalculado;
				}
			});

			return tabelasPrecoCalculadas;
		}

		private void AdicionandoQuantidadeDoProdutoVariacao(Produto produtoVariacao, LinearLayout painelGradeV3Detalhes)
		{
			// Stock is formatted by Formatacao.NumeroDecimalInteiro with 2 passed as its second
			// argument.
			var saldoEstoqueAjustado = Core.Infraestrutura.Utils.Formatacao.NumeroDecimalInteiro(produtoVariacao.SaldoEstoqueAjustado, 2);
			AdicionarItemDetalheVariacao("Estoque", saldoEstoqueAjustado, painelGradeV3Detalhes);
		}

		private void AdicionarItemDetalheVariacao(string itemDescricao, string itemValor, LinearLayout painelGradeV3Detalhes)
		{
			var item = LayoutInflater.Inflate(Resource.Layout.item_grade_v3_detalhe, painelGradeV3Detalhes, false);
			var txtDescricaoItem = item.FindViewById<TextView>(Resource.Id.txtDescricaoItemGradeV3);
			txtDescricaoItem.Text = itemDescricao;

			var txtValorItem = item.FindViewById<TextView>(Resource.Id.txtValorItemGradeV3);
			txtValorItem.Text = itemValor;


			// With both texts blank the item acts as a spacer: its texts are hidden, but it is
			// still added.
			if (string.IsNullOrWhiteSpace(itemDescricao) && string.IsNullOrWhiteSpace(itemValor))
			{
				txtDescricaoItem.Visibility = ViewStates.Gone;
				txtValorItem.Visibility = ViewStates.Gone;
			}

			painelGradeV3Detalhes.AddView(item);
		}

		private void PreencherTabelaPrecos()
		{
			var painelTabelaPrecos = FindViewById<LinearLayout>(Resource.Id.PainelTabelaPrecos);
			painelTabelaPrecos.RemoveAllViews();

			// V3 products with specific prices show their prices inside each variation row, so the
			// shared panel stays empty and its separator is hidden.
			if (_produto.UsaGradeV3() && _produto.PrecosEspecificos)
			{
				FindViewById<View>(Resource.Id.SeparadorTabelaPrecos).Visibility = ViewStates.Gone;
				return;
			}

			// With no price tables only the separator is hidden; otherwise one dynamic field is
			// added per table, priced in the product's currency.
			if(_tabelasPreco is not null)
			{
				FindViewById<View>(Resource.Id.SeparadorTabelaPrecos).Visibility = ViewStates.Visible;
				FindViewById<View>(Resource.Id.PainelTabelaPrecos).Visibility = ViewStates.Visible;
				foreach (var tabelaDePreco in _tabelasPreco)
				{
					decimal precoTabela = tabelaDePreco.BuscarPrecoProduto(_produto);
					this.CampoDinamico(CamposDoProduto.PrecoTabela.ApresentarComMoeda(precoTabela, _produto.Moeda), tabelaDePreco.Nome, Resource.Id.PainelTabelaPrecos);
				}
			}
			else
			{
				FindViewById<View>(Resource.Id.SeparadorTabelaPrecos).Visibility = ViewStates.Gone;
			}
		}

		private void OnActivityResultEdicaoProduto(Intent intent, Result result)
		{
			// Only an Ok result triggers a reload; cancelling edit leaves the screen as it was.
			if (result == Result.Ok)
				RecarregarProduto();
		}

		private void RecarregarProduto()
		{
			var produtoId = Intent.GetIntExtra("ProdutoID", 0);
			_produto = MobileBD.bd.GetItem<Produto>(produtoId);

			// A product marked as deleted closes this screen instead of being redisplayed.
			if (_produto.Excluido)
			{
				Finish();
				return;
			}

			AtualizarDados();
		}

		private async Task ConfigurarImagemDoProduto()
		{
			// With no images the panel is hidden, but the count text and the click handler are
			// still set.
			if (_produto.QuantidadeImagens == 0)
			{
				_painelDaImagem.Visibility = ViewStates.Gone;
			}

			FindViewById<TextView>(Resource.Id.txvNotificacoes).Text = $"{_produto.QuantidadeImagens}";

			// Unsubscribing first keeps one handler even though every refresh runs this method.
			_painelDaImagem.Click -= PainelImagemClicado;
			_painelDaImagem.Click += PainelImagemClicado;

			var caminhoDaImagem = await ObterCaminhoDaImagemDoProduto.ExecutarAsync(_produto.ID);
			// Only a null path stops here, unlike the variation rows, which also skip blank paths.
			if (caminhoDaImagem == null)
			{
				return;
			}

			var imageView = _painelDaImagem.FindViewById<ImageView>(Resource.Id.img_imagem_produto);
			ImagemService.Make(this)
				.Carregar(caminhoDaImagem)
				.Em(imageView);
		}

		private void PainelImagemClicado(object sender, EventArgs eventArgs)
		{
			// Opens the image viewer with the same "ProdutoID" extra key that DetalheImagens
			// reads.
			Intent i = new Intent(this, typeof(DetalheImagens));
			i.PutExtra("ProdutoID", _produto.ID);
			StartActivity(i);
		}
	}
}
