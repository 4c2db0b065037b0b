/*
 * Drives the screen that creates or edits a client, showing its form as a RecyclerView of items
 * produced by EdicaoClienteViewModel. OnCreate obtains the view model for the client id in the
 * activity's intent and registers one result launcher per selector. OnViewCreated builds the
 * toolbar menu, subscribes to the title, list and lookup states, attaches the adapter and starts
 * loading. Cell clicks become selector launches, resets, CNPJ lookups or button updates, and
 * selector results return through the selector view last clicked, held in _seletorView. Choosing
 * save maps the adapter's items into a form state for the view model, and every menu choice
 * finishes the activity.
 */
using Android.OS;
using AndroidX.Activity.Result;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.Navigation;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NovaEdicaoCliente.Models;
using App.Droid.Clientes.NovaEdicaoCliente.Mappers.Gravacao;
using App.Droid.Clientes.NovaEdicaoCliente.Seletores;
using App.Droid.Extensions;
using App.Droid.Utils;
using App.Droid.Utils.ActivityBase;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.Menu;
using App.Droid.Utils.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using Core.Clientes;
using Core.Clientes.ConsultaNaReceita;
using App.Droid.Utils.Componentes.ComponenteDeBusca;

namespace App.Droid.Clientes.NovaEdicaoCliente
{
    public class EdicaoClienteFragment:AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Intent extra key read in InstanciarViewModel. Its int value is the client id, and an
        /// absent extra gives 0, which the view model titles "Novo cliente".
        /// </summary>
        public const string ChaveParametroRegistroId = "RegistroID";
        /// <summary>
        /// Each launcher is paired with one OnActivityResult handler in
        /// RegistrarCallbacksActivityResultLauncher. SeletorClick fires the launcher chosen by the
        /// clicked component's view id.
        /// </summary>
        private ActivityResultLauncher _activityResultLauncherSeletorTipoPessoa;
        private ActivityResultLauncher _activityResultLauncherSeletorExcecaoFiscal;
        private ActivityResultLauncher _activityResultLauncherSeletorSegmento;
        private ActivityResultLauncher _activityResultLauncherSeletorRede;
        private ActivityResultLauncher _activityResultLauncherSeletorEstado;
        private ActivityResultLauncher _activityResultLauncherListagemEnderecoEntrega;
        private IConexaoInternet _conexaoInternet;
        private EdicaoClienteViewModel _viewModel;
        private MenuProvider _menuProvider;
        private NavController _navController;
        private RecyclerView _rvLista;
        private EdicaoClienteAdapter _adapter;
        /// <summary>
        /// Selector view from the most recent Seletor or Limpar click. The result handlers forward
        /// the returned intent to it, so it must still be the view whose launcher was fired.
        /// </summary>
        private SelecionadorDeItensView _seletorView;

        public EdicaoClienteFragment()
        {
        }

        /// <summary>
        /// Order matters here: the view model must exist before OnViewCreated subscribes to it, and
        /// the launchers are registered before any view or click exists.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);            
            InstanciarViewModel();
            _navController = Activity.ObterNavController(Resource.Id.nav_host_fragment);
            RegistrarCallbacksActivityResultLauncher();
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_edicao_cliente, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            InicializarDependencias();
            InicializarToolbar();
            ConfigurarObservers();
            ConfigurarRecyclerView(view);
            // Loading starts last, after the adapter exists, since the list observer writes into
            // _adapter when the mapped items arrive.
            TaskExceptions.TentarExecutar(_viewModel.CarregarDadosAsync());
        }

        private void InstanciarViewModel()
        {
            // GetIntExtra returns 0 when the extra is missing, so a missing id yields a new-client
            // form.
            var clienteId = RequireActivity().Intent.GetIntExtra(ChaveParametroRegistroId, 0);
            _viewModel = RequireActivity().ObterViewModel(() => new EdicaoClienteViewModel(clienteId));
        }
        
        private void RegistrarCallbacksActivityResultLauncher()
        {
            this._activityResultLauncherSeletorTipoPessoa =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultSeletorTipoPessoa);
            this._activityResultLauncherSeletorEstado =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultSeletorEstado);
            this._activityResultLauncherSeletorExcecaoFiscal =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultSeletorExcecaoFiscal);
            this._activityResultLauncherSeletorSegmento =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultSeletorSegmento);
            this._activityResultLauncherSeletorRede =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultSeletorRede);
            this._activityResultLauncherListagemEnderecoEntrega =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultListagemEnderecoEntrega);
        }

        /// <summary>
        /// Tipo pessoa is the one selector whose result changes the form itself. After the selector
        /// view takes the result, its first selected item's text is parsed to TipoPessoa and the
        /// view model rebuilds the list for that type. A result other than Ok leaves everything
        /// unchanged.
        /// </summary>
        private void OnActivityResultSeletorTipoPessoa(Intent? intent, Result result)
        {
            if (result != Result.Ok)
                return;
            
            _seletorView.OnActivityResultSeletor(intent, result);
            var selecionado = _seletorView.GetItensSelecionados().First().Text.ToEnum<TipoPessoa>();
            _viewModel.AtualizarListagemConformeTipoPessoa(selecionado);
        }
        
        /// <summary>
        /// The remaining selectors only hand an Ok result to the selector view and do not touch the
        /// view model.
        /// </summary>
        private void OnActivityResultSeletorEstado(Intent? intent, Result result)
        {
            if (result != Result.Ok)
                return;
            _seletorView.OnActivityResultSeletor(intent, result);
        }

        private void OnActivityResultSeletorExcecaoFiscal(Intent? intent, Result result)
        {
            if (result != Result.Ok)
                return;
            _seletorView.OnActivityResultSeletor(intent, result);
        }

        private void OnActivityResultSeletorSegmento(Intent? intent, Result result)
        {
            if (result != Result.Ok)
                return;
            _seletorView.OnActivityResultSeletor(intent, result);
        }

        private void OnActivityResultSeletorRede(Intent? intent, Result result)
        {
            if (result != Result.Ok)
                return;
            _seletorView.OnActivityResultSeletor(intent, result);
        }

        private void OnActivityResultListagemEnderecoEntrega(Intent? intent, Result result)
        {
        }

        /// <summary>
        /// Runs in OnViewCreated; _conexaoInternet is read only by ConsultarCnpjNaReceita, which
        /// relies on this having run first.
        /// </summary>
        private void InicializarDependencias()
        {
            _conexaoInternet = new ConexaoInternet(this.Context);
        }
        
        /// <summary>
        /// The menu provider is tied to ViewLifecycleOwner with state Resumed and uses the
        /// save/cancel menu with gray item text. Item clicks go to AoSelecionarItem.
        /// </summary>
        private void InicializarToolbar()
        {
            var corMenu = RequireActivity().ObterCor(Resource.Color.cinza);
            _menuProvider = new MenuProviderBuilder()
                .AdicionarMenu(Resource.Menu.menu_salvar_cancelar)
                .CriarFragmentProvider(this, ViewLifecycleOwner, Lifecycle.State.Resumed)
                .AoSelecionarItem(AoSelecionarItem)
                .AlterarCorMenuItemTexto(corMenu)
                .Build();

            DefinirCorParaToolbar();
        }

        private void DefinirCorParaToolbar()
        {
            var materialToolBar = RequireActivity().FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.material_toolbar);
            var cor = RequireActivity().ObterCor(Resource.Color.branco);
            // If the activity has no material_toolbar, the color, elevation and navigation icon
            // are left as they are.
            if (materialToolBar == null)
                return;
            materialToolBar.SetBackgroundColor(cor);
            materialToolBar.Elevation = 4;
            materialToolBar.NavigationIcon = ContextCompat.GetDrawable(RequireActivity(), Resource.Mipmap.ic_arrow);
        }

        /// <summary>
        /// Any menu item closes the activity. Only the save item saves first; any other item
        /// finishes without saving.
        /// </summary>
        private void AoSelecionarItem(IMenuItem menuItem)
        {
            if (menuItem.ItemId == Resource.Id.opcao_item_salvar)
            {
                SalvarRegistro();
            }
            RequireActivity().Finish();
        }
        
        private void ConfigurarObservers()
        {
            ConfigurarObserverToolbar();
            ConfigurarObserverListagem();
            ConfigurarObserverConsultaCNPJ();
        }
        
        private void ConfigurarObserverToolbar()
        {
            // Each posted title, either the client's name or "Novo cliente", replaces the activity
            // title.
            _viewModel.EstadoToolbar.Observe(RequireActivity(), LiveDataObserverFactory.CreateLiveDataHolderObserver<string>(
                titulo =>
                {
                    RequireActivity().Title = titulo;
                }));
        }
        
        private void ConfigurarObserverListagem()
        {
            _viewModel.EstadoTela.Observe(RequireActivity(), LiveDataObserverFactory.CreateLiveDataHolderObserver<UiState>(
                state =>
                {
                    // Carregando is ignored, and null, the initial value, matches no case. A
                    // success hands the mapped item list to the adapter, which also happens after
                    // the person type changes. An error shows its message in a short toast.
                    switch (state)
                    {
                        case UiState.Carregando:
                            break;
                        case UiState.SucessoComDados<List<BaseItemEdicaoCliente>> sucessoComDados:
                        {
                            var base64Logo = sucessoComDados.Dados;
                            _adapter.AdicionarItens(true, base64Logo);
                            break;
                        }
                        case UiState.Erro erro:
                            Toast.MakeText(RequireActivity(), erro.Mensagem, ToastLength.Short).Show();
                            break;
                    }
                }));
        }
        
        private void ConfigurarObserverConsultaCNPJ()
        {
            _viewModel.EstadoConsultaCNPJ.Observe(RequireActivity(), LiveDataObserverFactory.CreateLiveDataHolderObserver<UiState>(
                state =>
                {
                    switch (state)
                    {
                        // Loading and a successful lookup leave the screen unchanged here.
                        case UiState.Carregando:
                            break;
                        case UiState.SucessoComDados<RetornoConsultarClientePorCnpjNaReceita> sucesso:
                            break;
                        // A lookup that returned an error message shows that message in the
                        // notice card; a generic or connection failure shows its own message.
                        case UiState.ErroComDados<RetornoConsultarClientePorCnpjNaReceita> erroCnpj:
                            ExibirMensagemInformativa(erroCnpj.Dados.Mensagem);
                            break;
                        case UiState.Erro erro:
                            Toast.MakeText(RequireActivity(), erro.Mensagem, ToastLength.Short).Show();
                            break;
                    }
                }));
        }

        private void ConfigurarRecyclerView(View view)
        {
            // The adapter reports every cell action through OnCellClick, passing the action index
            // and the view that raised it.
            _adapter = new EdicaoClienteAdapter(OnCellClick);
            _rvLista = view.FindViewById<RecyclerView>(Resource.Id.rvLista)!;
            _rvLista.SetAdapter(_adapter);
        }
        
        /// <summary>
        /// Dispatches on the action kind. Upload and Link are accepted but do nothing, and a value
        /// outside the listed cases throws ArgumentOutOfRangeException.
        /// </summary>
        private void OnCellClick(IndiceAcaoEdicaoCliente acao, View? view)
        {
            switch (acao)
            {
                case IndiceAcaoEdicaoCliente.Seletor:
                    SeletorClick(view);
                    break;
                
                case IndiceAcaoEdicaoCliente.Limpar:
                    SeletorLimparClick(view);
                    break;
                
                case IndiceAcaoEdicaoCliente.Completar:
                    ConsultarCnpjNaReceita();
                    break;
                
                // For a document action the view is expected to be the document EditText; a null
                // view is ignored.
                case IndiceAcaoEdicaoCliente.ActionDocumento:
                    if (view == null)
                        return;
                    ConfigurarBotaoCompletarDadosAutomaticamente((EditText)view);
                    break;

                case IndiceAcaoEdicaoCliente.Upload:
                case IndiceAcaoEdicaoCliente.Link:
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException(nameof(acao), acao, null);
            }
        }
        
        private void SeletorClick(View? view)
        {
            // Views that are not a SelecionadorDeItensView stop here. Otherwise the view is kept
            // so the matching result handler can deliver the selection to it. The component's view
            // id picks the launcher, and an unlisted id launches nothing.
            _seletorView = view as SelecionadorDeItensView;
            if (_seletorView == null)
                return;
            switch (view.Id)
            {
                case Resource.Id.component_tipo_pessoa:
                    _activityResultLauncherSeletorTipoPessoa.Launch(_seletorView.Intent);
                    break;
                
                case Resource.Id.component_estado:
                    _activityResultLauncherSeletorEstado.Launch(_seletorView.Intent);
                    break;
                
                case Resource.Id.component_excecao_fiscal:
                    _activityResultLauncherSeletorExcecaoFiscal.Launch(_seletorView.Intent);
                    break;
                
                case Resource.Id.component_segmento:
                    _activityResultLauncherSeletorSegmento.Launch(_seletorView.Intent);
                    break;
                
                case Resource.Id.component_rede:
                    _activityResultLauncherSeletorRede.Launch(_seletorView.Intent);
                    break;
            }
        }
        
        private void SeletorLimparClick(View? view)
        {
            _seletorView = view as SelecionadorDeItensView;
            if (_seletorView == null)
                return;
            // Clearing tipo pessoa reloads the selector's initial value and rebuilds the list as
            // TipoPessoa.F. The other selectors only get their placeholder text back.
            switch (view.Id)
            {
                case Resource.Id.component_tipo_pessoa:
                    _seletorView.NotificarCarregarDados(ConfiguracaoSeletorTipoPessoa.ValorInicial());
                    _viewModel.AtualizarListagemConformeTipoPessoa(TipoPessoa.F);
                    break;
                
                case Resource.Id.component_estado:
                    _seletorView.ConfigurarTextoInicial("Selecione um estado");
                    break;
                
                case Resource.Id.component_excecao_fiscal:
                    _seletorView.ConfigurarTextoInicial("Selecione uma Exceção Fiscal");
                    break;
                
                case Resource.Id.component_segmento:
                    _seletorView.ConfigurarTextoInicial("Selecione um Segmento");
                    break;
                
                case Resource.Id.component_rede:
                    _seletorView.ConfigurarTextoInicial("Selecione uma Rede");
                    break;
            }
        }

        private void ConsultarCnpjNaReceita()
        {
            // The connectivity flag and the document text are read now and passed together. The
            // document comes from the text item with id editText_cpfCnpj and is null if there is
            // none. When offline, the view model reports a connection error instead of calling the
            // service.
            var possi = _conexaoInternet.PossuiConexaoInternet();
            var documento = _adapter.RecuperarItens().OfType<ItemCampoTexto>()
                .FirstOrDefault(i => i.Id == Resource.Id.editText_cpfCnpj)?.Texto;
            TaskExceptions.TentarExecutar(_viewModel.ConsultarCnpjNaReceita(possi, documento));
        }
        
        private void ConfigurarBotaoCompletarDadosAutomaticamente(EditText campo)
        {
            // The button item is taken from the list last posted to the view model as a success,
            // not from the adapter. If that state is not a success, the list is empty and nothing
            // changes. The button is enabled only while the field has text, and the adapter then
            // gets the updated item.
            var itemBotao = _viewModel.BuscarCampos().OfType<ItemBotao>()
                .FirstOrDefault(i => i.Id == Resource.Id.item_completar_dados);
            if (itemBotao == null)
                return;
            itemBotao.Habilitado = !string.IsNullOrEmpty(campo.Text);
            _adapter.AtualizarItem(itemBotao);
        }

        /// <summary>
        /// Called for a lookup answered with an error message. The card is handed to the adapter
        /// together with the completar_dados item as its anchor, so without that item no card is
        /// shown.
        /// </summary>
        private void ExibirMensagemInformativa(string mensagem)
        {
            var itemCnpj = _adapter.RecuperarItens().FirstOrDefault(item => item.Id == Resource.Id.item_completar_dados);
            if (itemCnpj == null)
                return;
            var itemMensagem = new ItemInfoMessageCard
            {
                Id = Resource.Id.item_mensagem,
                Texto = mensagem
            };
            _adapter.AdicionarItem(itemCnpj, itemMensagem);
        }
        
        private void SalvarRegistro()
        {
            // The form state is built from the adapter's current items, with the beta ST access
            // flag taken from the loaded model. The Id is then set from ClienteId, which is 0 for
            // a new client.
            var formState = _adapter.RecuperarItens().ToEdicaoClienteFormState(_viewModel.ModeloEdicaoCliente.TemAcessoAoRecursoBetaConfiguracaoSt);
            formState.Id = _viewModel.ClienteId;
            _viewModel.SalvarRegistro(formState);
        }
    }
}
