/*
 * Shows the invoices of one client. When the view is created, the fragment sets up the toolbar and
 * finds its views. It then gets the view model, using the client id and names from the activity
 * intent, and builds a header, list and footer adapter chain. Next it subscribes to the view
 * model's LiveData and starts the first load. Screen state switches between the loading, error,
 * empty and list views, and the footer state drives the paging row. Clicks on items and on the
 * footer come back here and call the view model to download PDFs, load more pages or retry.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Clientes.NotasFiscais.Adapters;
using App.Droid.Clientes.NotasFiscais.Models;
using App.Droid.Navegacao;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using App.Droid.Utils.Componentes.Estados;
using App.Droid.Utils.Extensions;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.Menu;
using App.Droid.Utils.UI;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Core.Clientes.NotasFiscais;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
// ReSharper disable InconsistentNaming

namespace App.Droid.Clientes.NotasFiscais
{
	public class NotaFiscalFragment : Fragment
	{
		private IConexaoInternet									_conexaoInternet;
		/// <summary>
		/// Private because it is only read here; the two public keys are also used by the view
		/// model as toolbar dictionary keys.
		/// </summary>
		private const string										ChaveClienteId = "ClienteID";
		public const  string										ChaveNomeFantasia = "NomeFantasia";
		public const  string										ChaveRazaoSocial = "RazaoSocial";
		private NotaFiscalViewModelAndroid							_viewModel;
		private IDeviceContext										_deviceContext;
		private MenuProvider										_menuProvider;
		private NotaFiscalHeaderAdapter								_notaFiscalHeaderAdapter;
		private NotaFiscalAdapter									_notaFiscalAdapter;
		private NotaFiscalFooterAdapter								_notaFiscalFooterAdapter;
		private ConcatAdapter										_concatAdapter;
		private TextView											_tvNomeFantasia;
		private TextView											_tvRazaoSocial;
		private CarregamentoView									_cvCarregamento;
		private ErroView											_evErro;
		private ListagemVaziaView									_lvVazia;
		private RecyclerView										_rvNotasFiscais;
		/// <summary>
		/// Root view kept so callbacks that run later can show snackbars on it.
		/// </summary>
		private View												_view;
		
		public NotaFiscalFragment() {}

		public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			HasOptionsMenu = true;
			// Built on the host activity; used only for the PDF progress dialog.
			_deviceContext = new AndroidDeviceContext(Activity);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
			=> inflater.Inflate(Resource.Layout.fragment_nota_fiscal, container, false);

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			_view = view;
			_conexaoInternet = new ConexaoInternet(Context);
			
			// Order matters: the view model and adapters must exist before the observers, because
			// the observers call into the footer and item adapters and the load posts states they
			// react to.
			ConfigurarToolbar(view);
			InicializarLayouts(view);
			InicializarViewModel();
			ConfigurarRecyclerView();
			ConfigurarObservers();

			CarregarDados();
		}

		private void ConfigurarToolbar(View view)
		{
			var myActivity = (AppCompatActivity) RequireActivity();
			var actionBar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

			myActivity.SetSupportActionBar(actionBar);

			myActivity.SupportActionBar?.SetHomeAsUpIndicator(Resource.Drawable.ic_x);
			myActivity.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
			myActivity.SupportActionBar?.SetDisplayShowHomeEnabled(true);

			// The provider is bound to the view lifecycle at Resumed, and any selected item,
			// including the X home button, finishes the activity.
			_menuProvider = new MenuProviderBuilder()
				.CriarFragmentProvider(this, ViewLifecycleOwner, Lifecycle.State.Resumed)
				.AoSelecionarItem(AoSelecionarItem)
				.Build();
		}

		private void InicializarLayouts(View view)
		{
			_tvNomeFantasia = view.FindViewById<TextView>(Resource.Id.tv_nome_fantasia);
			_tvRazaoSocial = view.FindViewById<TextView>(Resource.Id.tv_razao_social);

			_cvCarregamento = view.FindViewById<CarregamentoView>(Resource.Id.cv_carregando);
			_evErro = view.FindViewById<ErroView>(Resource.Id.ev_erro);
			_lvVazia = view.FindViewById<ListagemVaziaView>(Resource.Id.lv_vazia);

			_rvNotasFiscais = view.FindViewById<RecyclerView>(Resource.Id.rv_notasFiscais);
		}
		
		private void ConfigurarRecyclerView()
		{
			_notaFiscalHeaderAdapter = new NotaFiscalHeaderAdapter();
			
			_notaFiscalAdapter = new NotaFiscalAdapter(BaixarPdf, CopiarLinkPdf, AbrirPedido);
			_notaFiscalFooterAdapter = new NotaFiscalFooterAdapter(AcaoCliqueFooter);

			// Header, items and footer are concatenated in that order, so position 0 is the header
			// row that "back to top" scrolls to.
			_concatAdapter = new ConcatAdapter(_notaFiscalHeaderAdapter, _notaFiscalAdapter, _notaFiscalFooterAdapter);

			_rvNotasFiscais.SetAdapter(_concatAdapter);
		}
		
		private void InicializarViewModel()
		{
			// Falls back to 0 when the intent has no client id.
			var clienteId = RequireActivity().Intent.GetIntExtra(ChaveClienteId, 0);
			var nomeFantasia = RequireActivity().Intent.GetStringExtra(ChaveNomeFantasia);
			var razaoSocial = RequireActivity().Intent.GetStringExtra(ChaveRazaoSocial);

			var permissoesAplicativo = PermissoesAplicativoFactory.Make(Activity);

			// The intent values are captured by the factory lambda passed to ObterViewModel.
			_viewModel =
				ViewModelProviderFactoryGetViewModel.ObterViewModel(
					this,
					() => new NotaFiscalViewModelAndroid(clienteId, nomeFantasia!, razaoSocial!, permissoesAplicativo)
				);
		}

		private void ConfigurarObservers()
		{
			ConfigurarObserverToolbar();
			ConfigurarObserverEstadoTela();
			ConfigurarObserverSecoes();
			ConfigurarObserverEstadoDownloadPdf();
			ConfigurarObserverEstadoDoFooter();
		}

		private void ConfigurarObserverEstadoDoFooter()
		{
			// Footer state is passed straight to the footer adapter, which picks the row to show.
			_viewModel.EstadoDoFooter.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<ENotaFiscalFooterEstadoEnum>(estado =>
			{
				_notaFiscalFooterAdapter.ConfigurarEstadoDoFooter(estado);
			}));
		}

		private void ConfigurarObserverEstadoDownloadPdf()
		{
			// Carregando opens the progress dialog; success closes it and opens the PDF at the
			// path in Dados; error closes it and shows a red snackbar. Other states are ignored.
			_viewModel.EstadoDownloadPdf.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<UiState>(state =>
			{
				switch (state)
				{
					case UiState.Carregando:
						_deviceContext.NovoIniciarDialogProgresso("Abrindo o arquivo", "Por favor, aguarde um instante");;
						break;
					case UiState.SucessoComDados<string> sucesso:
						TaskExceptions.TentarExecutar(_deviceContext.NovoFecharDialogProgressoAsync());
						
						UtilsAndroid.AbrirArquivoPdf(Context, sucesso.Dados);
						break;
					case UiState.Erro:
						TaskExceptions.TentarExecutar(_deviceContext.NovoFecharDialogProgressoAsync());
						_view.ExibirMensagemSnackBar("Ocorreu um erro ao abrir o arquivo", Resource.Color.red_f7);
						break;
				}
			}));
		}

		private void ConfigurarObserverSecoes()
		{
			_viewModel.Secoes.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<List<NotaFiscalModel>>(secoes =>
			{
				// The holder starts out holding null, so the first emission is skipped.
				if (secoes != null)
					_notaFiscalAdapter.Atualizar(secoes);
			}));
		}

		private void ConfigurarObserverEstadoTela()
		{
			// The error view is not hidden here on Carregando; only the retry click hides it. The
			// list stays hidden until a non-empty success.
			_viewModel.EstadoTela.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<UiState>(state =>
			{
				switch (state)
				{
					case UiState.Carregando:
						ConfigurarLayoutCarregamento();
						
						_lvVazia.ExibirView(false);
						_rvNotasFiscais.ExibirView(false);
					break;
					case UiState.Sucesso sucesso:
						ConfigurarSecoes(sucesso);
					break;
					case UiState.Erro erro:
						
						_cvCarregamento.ExibirView(false);
						_lvVazia.ExibirView(false);
						_rvNotasFiscais.ExibirView(false);
						
						ConfigurarMensagemErro(erro);
					break;
				}
			}));
		}

		private void ConfigurarObserverToolbar()
		{
			_viewModel.Toolbar.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<Dictionary<string, string>>(toolbar =>
			{
				// Skips the initial null holder and an empty dictionary.
				if (toolbar is null || toolbar.None())
					return;

				// A missing key clears the text instead of leaving the old value.
				_tvNomeFantasia.Text = toolbar.TryGetValue(ChaveNomeFantasia, out var nomeFantasia) ? nomeFantasia : string.Empty;
				_tvRazaoSocial.Text = toolbar.TryGetValue(ChaveRazaoSocial, out var razaoSocial) ? razaoSocial : string.Empty;
			}));
		}

		private void AoSelecionarItem(IMenuItem menuItem) => RequireActivity().Finish();
		
		private void ConfigurarLayoutCarregamento()
		{
			_cvCarregamento.ConfigurarTitulo("Buscando informações...");
			_cvCarregamento.ConfigurarMensagem("O seu aparelho precisa estar conectado à Internet para exibí-las.");
			_cvCarregamento.ExibirView(true);
		}
		
		private void ConfigurarMensagemErro(UiState.Erro erro)
		{
			_evErro.ConfigurarIcone(erro.Icone);
			_evErro.ConfigurarTitulo(erro.Titulo);
			_evErro.ConfigurarMensagem(erro.Mensagem);
			_evErro.ConfigurarBotao("Tentar novamente");

			// Removing before adding keeps exactly one handler when the error is shown more than
			// once.
			_evErro.AcaoBotao -= ClickTentarNovamente;
			_evErro.AcaoBotao += ClickTentarNovamente;
			
			_evErro.ExibirView(true);
		}

		private void ClickTentarNovamente()
		{
			_evErro.ExibirView(false);
			CarregarDados();
		}
		
		private void ConfigurarLayoutListaVazia(UiState.Sucesso status)
		{
			_lvVazia.ExibirView(true);
			
			_lvVazia.ConfigurarIcone(status.Icone);
			_lvVazia.ConfigurarTitulo(status.Titulo);
			_lvVazia.ConfigurarMensagem(status.Mensagem);
		}
		
		/// <summary>
		/// For ListaVazia the list stays hidden from the Carregando state and the empty view is
		/// filled; for any other success the list is shown.
		/// </summary>
		private void ConfigurarSecoes(UiState.Sucesso status)
		{
			_cvCarregamento.ExibirView(false);
			
			if (status.Tipo == IdentificadoresUIStateTipo.ListaVazia)
			{
				ConfigurarLayoutListaVazia(status);
				return;
			}

			_rvNotasFiscais.ExibirView(true);
		}
		
		private void CarregarDados()
		{
			// Connectivity is checked at the moment of the call and the result is handed to the
			// view model, which decides how to react.
			var possuiConexaoInternet = _conexaoInternet.PossuiConexaoInternet();
			TaskExceptions.TentarExecutar(_viewModel.CarregarDadosAsync(possuiConexaoInternet));
		}

		private void BaixarPdf(NotaFiscalModel notaFiscal)
		{
			// The save directory comes from the activity; the invoice number goes along with the
			// link so the core can save the file.
			var diretorioPdf = UtilsAndroid.ObterDiretorioParaSalvarPdf(Activity);
			TaskExceptions.TentarExecutar(_viewModel.BaixarPdf(notaFiscal.LinkPdf, diretorioPdf, notaFiscal.Numero));
		}

		private void CopiarLinkPdf(string linkPdf)
		{
			CopiarTextoParaOClipboard.Executar(Context, "Copiar link da Nota fiscal", linkPdf);
			_view.ExibirMensagemSnackBar("Link da Nota Fiscal copiado", Resource.Color.mediumOrchid);
		}

		private void AbrirPedido(int pedidoId)
		{
			NavegarParaEdicaoPedidoPresenter.ApresentarModoVisualizacao(Context, pedidoId);
		}
		
		/// <summary>
		/// A retry and "see more" both fetch the next page; "back to top" scrolls smoothly to the
		/// header at position 0.
		/// </summary>
		private void AcaoCliqueFooter(EIndiceAcaoNotaFiscalFooterEnum acao)
		{
			switch (acao)
			{
				case EIndiceAcaoNotaFiscalFooterEnum.TentarNovamente:
				case EIndiceAcaoNotaFiscalFooterEnum.VerMais:
					CarregarMaisNotasFiscais();
					break;
				case EIndiceAcaoNotaFiscalFooterEnum.VoltarAoTopo:
					_rvNotasFiscais.SmoothScrollToPosition(0);
					break;
			}
		}

		private void CarregarMaisNotasFiscais()
		{
			// Paging checks connectivity too; without it, the view model only switches the footer
			// to SemInternet.
			var possuiConexaoInternet = _conexaoInternet.PossuiConexaoInternet();
			TaskExceptions.TentarExecutar(_viewModel.CarregarMaisNotasFiscais(possuiConexaoInternet));
		}
	}
}
