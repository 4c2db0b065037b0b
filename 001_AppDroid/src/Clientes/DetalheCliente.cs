/*
 * Shows one client's details in a tabbed screen with four tabs (data, contacts, visits and orders)
 * and a floating button whose icon, action and visibility follow the selected tab. OnCreate
 * registers the result launchers, checks the session, loads the client from saved state or from
 * the launching intent, and closes the screen if no client is found; after that it builds the
 * toolbar, the pager with its fragments, the view model and the child views. OnStart and OnStop
 * attach and detach view-model events and child-view lifecycles as a pair, while OnResume and
 * OnPause tell the navigation commands whether the activity can handle them. Results from the
 * screens opened here refresh the client, its contacts, the visits list or a single order.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Core.Agenda;
using Core.Agenda.UI;
using Core.Administrativo.RecursosBeta;
using Core.Clientes;
using Core.Clientes.Atendimentos.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using App.Droid.Menu;
using App.Droid.Navegacao;
using App.Droid.Agenda;
using App.Droid.Clientes.Atendimentos;
using App.Droid.Clientes.Atendimentos.CheckInCheckOuts;
using App.Droid.Clientes.AbaDados;
using App.Droid.Pedidos.Criacao;
using App.Droid.Pedidos.ListagemPedidos.Fragments;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Google.Android.Material.AppBar;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Tabs;
using Xamarin.Essentials;
using AndroidPermission = Android.Content.PM.Permission;
using AndroidX.Activity.Result;
using Fragment = AndroidX.Fragment.App.Fragment;
using JavaLang = Java.Lang;

namespace App.Droid.Clientes;

[Activity(Label = "Detalhe do Cliente", Theme = "@style/MaterialTheme")]
public class DetalheCliente : AppCompatActivity, AndroidX.ViewPager.Widget.ViewPager.IOnPageChangeListener
{
    /// <summary>
    /// Each launcher is created once in RegistrarCallbacksActivityResultLauncher and pairs a screen
    /// opened from here with the callback that handles its result.
    /// </summary>
    private ActivityResultLauncher _activityResultLauncherEdicaoCliente;
    private ActivityResultLauncher _activityResultLauncherEdicaoContato;
    private ActivityResultLauncher _activityResultLauncherEdicaoResultadoAtendimento;
    private ActivityResultLauncher _activityResultLauncherEdicaoAtendimento;
    private ActivityResultLauncher _activityResultLauncherEdicaoPedido;
    private ActivityResultLauncher _activityResultLauncherDetalheAgenda;

    private const int IndiceAbaDados = 0;
    private const int IndiceAbaContatos = 1;
    private const int IndiceAbaAtendimentos = 2;
    private const int IndiceAbaPedidos = 3;
    private DetalheAgendaParametros _parametrosDoDetalhe;
    public DetalheClienteAndroidViewModel ViewModel { get; set; }

    private const string ClienteId = "ClienteID";
    private int _clienteId;
    private Core.Clientes.Cliente _cliente;
    public Core.Clientes.Cliente Cliente => _cliente;
    public ActivityResultLauncher ActivityResultLauncherEdicaoContato => _activityResultLauncherEdicaoContato;

    private Fragment _dadosClienteFragment;
    private ContatoClienteFragment _contatoClienteFragment;
    private ItensRealizadosAgendaFragment _itensRealizadosAgendaFragment;
    private PedidosListaFragment _listagemPedidosFragment;
    private FloatingActionButton _floatButton;
    private TextView _razaoSocial;
    private TextView _nomeFantasia;
    private AndroidX.ViewPager.Widget.ViewPager _abas;
    private CheckInCheckOutView _checkInCheckOutView;
    private CriarPedidoView _criarPedidoView;
    private CardButtonView _registrarAtendimentoView;
    private bool voltouDaTelaDeResultadoAtendimento;
    private bool _notificarTelaReaberta;
    private bool _utilizarNovaEdicaoCliente;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        
        // Registration comes before the session check and the other early returns, so the
        // launchers exist before anything could launch them and before the activity reaches the
        // started state, which the AndroidX result API requires.
        RegistrarCallbacksActivityResultLauncher();

        // If the session check fails, the method returns before the layout is set, so none of the
        // views or the view model are created.
        if (!this.VerificarSessao())
            return;

        SetContentView(Resource.Layout.activity_detalhe_cliente);

        // After a recreation, the ID saved in OnSaveInstanceState takes priority. On a fresh
        // launch _clienteId stays 0 and BuscarCliente falls back to the intent extra.
        if (savedInstanceState != null)
            _clienteId = savedInstanceState.GetInt(ClienteId);

        _cliente = BuscarCliente();          

        // A missing record, for example a deleted client or an extra that was never passed, closes
        // the screen before any view depends on _cliente.
        if (_cliente == null)
        {
            Finish();
            return;
        }

        // This beta flag is read once per creation and decides which edit screen EditarCliente
        // opens.
        _utilizarNovaEdicaoCliente = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileNovaArquiteturaUiAndroidEdicaoCliente();

        ConfigurarToolbar();
        ConfigurarFloatButton();

        // The factory passes the client's blocked flag into the new view model.
        ViewModel = this.ObterViewModel(() => new DetalheClienteAndroidViewModel(_cliente.Bloqueado));   

        InicializarViewModel();
        InicializarViewsDasViewModels();
    }

    private void RegistrarCallbacksActivityResultLauncher()
    {
        _activityResultLauncherEdicaoCliente = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoCliente);
        _activityResultLauncherEdicaoContato = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoContato);
        _activityResultLauncherEdicaoResultadoAtendimento = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoResultadoAtendimento);
        _activityResultLauncherEdicaoAtendimento = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoAtendimento);
        _activityResultLauncherEdicaoPedido = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoPedido);
        _activityResultLauncherDetalheAgenda = this.RegistrarCallbackActivityResultLauncher(OnActivityResultDetalheAgenda);
    }

    protected override void OnResume()
    {
        base.OnResume();

        // Navigation handlers are registered only while the activity is resumed and are removed
        // again in OnPause, so requests made while the activity is paused do not start new
        // screens.
        ViewModel.NavegarParaEdicaoResultadoAtendimento.NotificarActivityAtiva(NavegarParaResultadoAtendimento);
        _itensRealizadosAgendaFragment?.ViewModel?.NavegarParaDetalhe.NotificarActivityAtiva(NavegarParaDetalhe);

        // The result callback sets this flag and runs before the activity resumes. The follow-up
        // action therefore runs once on return and the flag is cleared so later resumes skip it.
        if (voltouDaTelaDeResultadoAtendimento)
        {
            TaskExceptions.TentarExecutar(ViewModel.FluxoParaRegistrarResultadoDoAtendimento.AoVoltarDaEdicaoResultadoAtendimentoAsync());
            voltouDaTelaDeResultadoAtendimento = false;
        }
    }

    protected override void OnPause()
    {
        base.OnPause();

        ViewModel.NavegarParaEdicaoResultadoAtendimento.NotificarActivityInativa();
        _itensRealizadosAgendaFragment?.ViewModel?.NavegarParaDetalhe.NotificarActivityInativa();
    }

    protected override void OnStart()
    {
        base.OnStart();

        _checkInCheckOutView.AoIniciar();
        _criarPedidoView.AoIniciar();
        _registrarAtendimentoView.AoIniciar();

        // Removing the handler before adding it keeps exactly one subscription, even if OnStart
        // runs again without a matching OnStop.
        _registrarAtendimentoView.AoClicar -= CadastrarAtendimento;
        _registrarAtendimentoView.AoClicar += CadastrarAtendimento;

        ViewModel.CheckInCheckOutViewModel.ViewModel.NavegarParaConfiguracoesDeGps += AoNavegarParaConfiguracoesDeGps;
        ViewModel.CheckInCheckOutViewModel.ViewModel.NavegarParaConfiguracoesDePermissaoAoLocal += AoNavegarParaConfiguracoesDePermissaoAoLocal;

        // A navigation request raised while no handler was attached stays in the args. It is
        // consumed here, and the handler clears the args so the same request is not repeated.
        if (ViewModel.ViewModelCore.NavegarParaEdicaoPedidoArgs is { } pedidoId)
            NavegarParaEdicaoPedido(pedidoId);
        
        ViewModel.ViewModelCore.NavegarParaEdicaoPedido += NavegarParaEdicaoPedido;

        if (ViewModel.ViewModelCore.NavegarParaListagemPedidosArgs)
            NavegarParaNavegarParaListagemPedidos();
        
        ViewModel.ViewModelCore.NavegarParaListagemPedidos += NavegarParaNavegarParaListagemPedidos;

        // The flag is set only in OnStop, so the first start after creation is skipped and each
        // later restart notifies the view model once with a new dialog view.
        if (_notificarTelaReaberta)
        {
            _notificarTelaReaberta = false;
            
            var dialogView = new DialogView(this);
            ViewModel.ViewModelCore.NotificarTelaReaberta(dialogView);
        }
    }

    protected override void OnStop()
    {
        base.OnStop();
        // Every subscription made in OnStart is undone here, so no handler runs while the screen
        // is stopped.
        _notificarTelaReaberta = true;

        _checkInCheckOutView.AoFinalizar();
        _criarPedidoView.AoFinalizar();
        _registrarAtendimentoView.AoFinalizar();

        _registrarAtendimentoView.AoClicar -= CadastrarAtendimento;

        ViewModel.CheckInCheckOutViewModel.ViewModel.NavegarParaConfiguracoesDeGps -= AoNavegarParaConfiguracoesDeGps;
        ViewModel.CheckInCheckOutViewModel.ViewModel.NavegarParaConfiguracoesDePermissaoAoLocal -= AoNavegarParaConfiguracoesDePermissaoAoLocal;

        ViewModel.ViewModelCore.NavegarParaEdicaoPedido -= NavegarParaEdicaoPedido;
        ViewModel.ViewModelCore.NavegarParaListagemPedidos -= NavegarParaNavegarParaListagemPedidos;
    }

    private void InicializarViewModel()
    {
        ViewModel.AtribuirClienteEmExibicao(_cliente.ID);
    }

    private void InicializarViewsDasViewModels()
    {
        // These dialog views are not stored in fields. They are only bound to their view models,
        // which drive them.
        new CarregandoDialogView(this, ViewModel.CarregandoDialogViewModel);
        new SucessoDialogView(this, ViewModel.SucessoDialogViewModel);
            
        // This must run before OnStart, which calls AoIniciar on these three views.
        _checkInCheckOutView = CheckInCheckOutView.CreateFromActivity(this, ViewModel.CheckInCheckOutViewModel);
        _criarPedidoView = CriarPedidoView.MakeFromActivity(this, ViewModel.CriarPedidoViewModel, ViewModel.CheckInCheckOutViewModel);
        InicializarRegistrarAtendimento();
    }

    private void InicializarRegistrarAtendimento()
    {
        var cardButtonView = CardButtonView.MakeFromActivity(this, Resource.Id.registrarAtendimentoView);
        cardButtonView.ViewModel = ViewModel.RegistrarAtendimento;

        _registrarAtendimentoView = cardButtonView;
    }

    /// <summary>
    /// The permission result is forwarded to Xamarin.Essentials so that permission requests made
    /// through Essentials can complete, and then it goes on to the base class.
    /// </summary>
    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] AndroidPermission[] grantResults)
    {
        Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override void OnSaveInstanceState(Bundle outState)
    {
        base.OnSaveInstanceState(outState);
        // Only the ID is saved. The client is read from the database again on recreation, so edits
        // made in the meantime are picked up.
        outState.PutInt(ClienteId, _cliente.ID);
    }

    private Core.Clientes.Cliente BuscarCliente()
    {
        // Example: a launch with extra ClienteID=42 leaves _clienteId at 0, so record 42 is read
        // from the intent. After a rotation the saved 42 is used directly. AtualizarCliente also
        // calls this method, so on a fresh launch it keeps re-reading the intent extra.
        return _clienteId == 0 ? MobileBD.bd.GetItem<Core.Clientes.Cliente>(Intent.GetIntExtra(ClienteId, 0)) : MobileBD.bd.GetItem<Core.Clientes.Cliente>(_clienteId);
    }

    private void ConfigurarFloatButton()
    {
        _floatButton = FindViewById<FloatingActionButton>(Resource.Id.floatingActionButton);
        _floatButton.SetImageDrawable(ImageUtils.DrawableMaker(_floatButton, Resource.Drawable.baseline_edit_24, Cores.White));
        // The initial icon and action match the data tab at index 0. OnPageSelected changes them
        // when the user switches tabs.
        _floatButton.SetOnClickListener(new ClickFloatButtonEditarContato(this));

        ConfigurarFloatButtonDasAbasDeDadosEContatos();
    }

    private void ConfigurarFloatButtonDasAbasDeDadosEContatos()
    {
        // This rule applies only to the data and contacts tabs. The other two tabs hide the button
        // unconditionally.
        _floatButton.Visibility = PermiteEditar() ? ViewStates.Visible : ViewStates.Gone;
    }

    private class ClickFloatButtonEditarContato : JavaLang.Object, Android.Views.View.IOnClickListener
    {
        private readonly DetalheCliente _detalheCliente;

        public ClickFloatButtonEditarContato(DetalheCliente detalheCliente)
        {
            _detalheCliente = detalheCliente;
        }
        public void OnClick(Android.Views.View v)
        {
            _detalheCliente.EditarCliente();
        }
    }

    private class ClickFloatButtonCadastrarContato : JavaLang.Object, Android.Views.View.IOnClickListener
    {
        private readonly DetalheCliente _detalheCliente;

        public ClickFloatButtonCadastrarContato(DetalheCliente detalheCliente)
        {
            _detalheCliente = detalheCliente;
        }
        public void OnClick(Android.Views.View v)
        {
            _detalheCliente.CadastrarContato();
        }
    }

    /// <summary>
    /// Editing is allowed when there is no integration configuration. Otherwise the result equals
    /// its AlterarClientes flag, because true &amp;= x gives x.
    /// </summary>
    private static bool PermiteEditar()
    {
        var permiteEditar = true;

        if (Sessao.sessao.ConfiguracaoIntegracao != null)
            permiteEditar &= Sessao.sessao.ConfiguracaoIntegracao.AlterarClientes;

        return permiteEditar;
    }

    private void ConfigurarToolbar()
    {
        var collapsingToolbarLayout = FindViewById<CollapsingToolbarLayout>(Resource.Id.parallaxlayout);
        // The collapsing layout's own title is turned off so that the two text views below can
        // show the client's names.
        collapsingToolbarLayout.TitleEnabled = false;

        SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar1));
        SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.baseline_arrow_back_24);
        SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        SupportActionBar.SetDisplayShowTitleEnabled(false);

        _razaoSocial = FindViewById<TextView>(Resource.Id.razaoSocial);
        _nomeFantasia = FindViewById<TextView>(Resource.Id.nomeFantasia);
        AtualizarDadosToolbar();

        // _abas must be assigned before ConfigurarViewPage runs, because that method reads
        // _abas.Id to look up restored fragments.
        _abas = FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewpager);
        FindViewById<TabLayout>(Resource.Id.tabs).SetupWithViewPager(ConfigurarViewPage());
    }

    private void AtualizarDadosToolbar()
    {
        // A blank name hides its text view rather than showing an empty line.
        if (string.IsNullOrWhiteSpace(_cliente.RazaoSocial))
            _razaoSocial.Visibility = ViewStates.Gone;
        else
            _razaoSocial.Text = _cliente.RazaoSocial;

        if (string.IsNullOrWhiteSpace(_cliente.NomeFantasia))
            _nomeFantasia.Visibility = ViewStates.Gone;
        else
            _nomeFantasia.Text = _cliente.NomeFantasia;
    }

    private AndroidX.ViewPager.Widget.ViewPager ConfigurarViewPage()
    {
        // Fragments are added in the order given by the Indice constants, so each pager position
        // matches the cases in OnPageSelected. For each tab, ObterFragmentoRecriado is asked
        // first, using the pager ID and the position, for a fragment restored after recreation,
        // and a new fragment is built only if none is found.
        var adapter = new ViewPagerAdapter(SupportFragmentManager);

        _dadosClienteFragment = ObterFragmentoAbaDados(adapter);
        adapter.AdicionarFragment(_dadosClienteFragment, new JavaLang.String(Resources!.GetString(Resource.String.clientesAba1)));
        
        _contatoClienteFragment = (ContatoClienteFragment) adapter.ObterFragmentoRecriado(_abas.Id, IndiceAbaContatos)
            ?? new ContatoClienteFragment(_activityResultLauncherEdicaoContato);
        adapter.AdicionarFragment(_contatoClienteFragment, new JavaLang.String(Resources.GetString(Resource.String.clientesAba2)));

        // The visits filter is limited to this client. Clearing both dates removes the default
        // date range, so visits from any date are listed.
        var filtroInicial = FiltroDaAgenda.CriarFiltroInicial();
        filtroInicial.IdDosClientes.Add(_cliente.ID);
        filtroInicial.DataFim = null;
        filtroInicial.DataInicio = null;

        var parametros = new ListagemAgendaParametros(ContextoDeExibicaoDaAgenda.DetalheCliente, filtroInicial);
        _itensRealizadosAgendaFragment = (ItensRealizadosAgendaFragment) adapter.ObterFragmentoRecriado(_abas.Id, IndiceAbaAtendimentos) 
            ?? ItensRealizadosAgendaFragment.Make(parametros);

        adapter.AdicionarFragment(_itensRealizadosAgendaFragment, new JavaLang.String("Atendimentos"));

        _listagemPedidosFragment = (PedidosListaFragment) adapter.ObterFragmentoRecriado(_abas.Id, IndiceAbaPedidos) 
            ?? new PedidosListaFragment(_cliente.ID, _activityResultLauncherEdicaoPedido);
        adapter.AdicionarFragment(_listagemPedidosFragment, new JavaLang.String(Resources.GetString(Resource.String.menu_pedidos)));

        _abas.Adapter = adapter;
        // The ViewPager keeps up to two pages on each side of the current one alive. From the data
        // tab, the contacts and visits tabs stay loaded and the orders tab is built when the user
        // reaches it.
        _abas.OffscreenPageLimit = 2;
        // The activity is its own page listener. Only OnPageSelected reacts, and the two scroll
        // callbacks do nothing.
        _abas.AddOnPageChangeListener(this);
        return _abas;
    }

    private Fragment ObterFragmentoAbaDados(ViewPagerAdapter adapter) =>
        adapter.ObterFragmentoRecriado(_abas.Id, IndiceAbaDados)
        ?? new AbaDadosFragment();
    public void OnPageScrollStateChanged(int state) { }
    public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

    /// <summary>
    /// Example: selecting the contacts tab applies the edit permission to the button, sets a plus
    /// icon and makes a tap open a new-contact screen. The visits and orders tabs hide the button.
    /// </summary>
    public void OnPageSelected(int position)
    {
        switch (position)
        {
            case IndiceAbaDados:
                ConfigurarFloatButtonDasAbasDeDadosEContatos();
                _floatButton.SetImageDrawable(ImageUtils.DrawableMaker(_floatButton, Resource.Drawable.baseline_edit_24, Cores.White));
                _floatButton.SetOnClickListener(new ClickFloatButtonEditarContato(this));
                break;
            case IndiceAbaContatos:
                ConfigurarFloatButtonDasAbasDeDadosEContatos();
                _floatButton.SetImageDrawable(ImageUtils.DrawableMaker(_floatButton, Resource.Drawable.baseline_add_24, Cores.White));
                _floatButton.SetOnClickListener(new ClickFloatButtonCadastrarContato(this));
                break;
            case IndiceAbaAtendimentos:
                OcultarFloatingActionButton();
                // The fragment's view model may have been null when OnResume ran, so selecting the
                // visits tab registers the detail-navigation handler again.
                _itensRealizadosAgendaFragment?.ViewModel?.NavegarParaDetalhe.NotificarActivityAtiva(NavegarParaDetalhe);
                break;
            case IndiceAbaPedidos:
                OcultarFloatingActionButton();
                break;
        }
    }

    private void OcultarFloatingActionButton()
    {
        _floatButton.Visibility = ViewStates.Gone;
    }

    private void EditarCliente()
    {
        // Both screens receive the client ID under "RegistroID". Only the new screen also receives
        // a start view ID, and both report back through the same launcher.
        var intent = _utilizarNovaEdicaoCliente 
            ? new Intent(this, typeof(ClienteActivity)) 
            : new Intent(this, typeof(EdicaoCliente));
        intent.PutExtra("RegistroID", _cliente.ID);
        
        if (_utilizarNovaEdicaoCliente)
            intent.PutExtra(ClienteActivity.StartViewId, Resource.Id.textViewClienteAbaDadosContatoTituloEnderecoPrincipal);
        
        _activityResultLauncherEdicaoCliente.Launch(intent);
    }

    private void CadastrarContato()
    {
        var intent = new Intent(this, typeof(EdicaoContato));
        // Record ID 0 together with the Cadastro mode opens an empty contact form linked to this
        // client.
        intent.PutExtra("RegistroID", 0);
        intent.PutExtra(ClienteId, _cliente.ID);
        intent.PutExtra("modoEdicao", (int)EnumModoEdicao.Cadastro);
        _activityResultLauncherEdicaoContato.Launch(intent);
    }

    private void CadastrarAtendimento()
    {
        // The launcher's Launch method is passed as a callback, so the result comes back to
        // OnActivityResultEdicaoAtendimento.
        EdicaoAtendimento.Apresentar(this, EdicaoAtendimentoParametros.MakeCadastro(_cliente.ID), _activityResultLauncherEdicaoAtendimento.Launch);   
    }

    private void AtualizarCliente()
    {
        // The client is reloaded after an edit. If it was marked as deleted, the screen closes.
        _cliente = BuscarCliente();

        if (_cliente.Excluido)
            Finish();
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        if (item.ItemId == Android.Resource.Id.Home)
        {
            OnBackPressed();
        }

        return base.OnOptionsItemSelected(item);
    }

    private void OnActivityResultEdicaoCliente(Intent data, Result result)
    {
        // Only an Ok result reloads the client and the toolbar names. A cancelled edit leaves the
        // screen unchanged.
        if (result != Result.Ok)
            return;

        AtualizarCliente();
        AtualizarDadosToolbar();
    }

    private void OnActivityResultEdicaoContato(Intent intent, Result result)
    {
        if (result != Result.Ok)
            return;

        AtualizarCliente();
        // The client is reloaded before the contacts fragment refreshes its list.
        _contatoClienteFragment.AtualizarContato();
    }

    private void OnActivityResultEdicaoResultadoAtendimento(Intent intent, Result result)
    {
        // Any result, not only Ok, switches to the visits tab. The follow-up work waits for
        // OnResume through the flag set below.
        _abas.SetCurrentItem(IndiceAbaAtendimentos, true);
        voltouDaTelaDeResultadoAtendimento = true;
    }

    private void OnActivityResultEdicaoAtendimento(Intent intent, Result result)
    {
        // Any result switches to the visits tab. The list is then notified if the fragment and its
        // view model exist.
        _abas.SetCurrentItem(IndiceAbaAtendimentos, true);
        
        if (_itensRealizadosAgendaFragment?.ViewModel?.ViewModelCore is { } viewModel)
            TaskExceptions.TentarExecutar(viewModel.NotificarAoRetornarDaEdicaoAtendimento());
    }

    private void OnActivityResultEdicaoPedido(Intent intent, Result result)
    {
        // This handler checks for returned data rather than for the result code. The order whose
        // ID is under "RegistroID" is reloaded, and 0 is passed if the extra is missing.
        if (intent != null)
        {
            _listagemPedidosFragment?.RecarregarPedidoAsync(intent.GetIntExtra("RegistroID",0));
        }
    }

    private void NavegarParaResultadoAtendimento(EdicaoResultadoAtendimentoParametros parametros)
    {
        EdicaoResultadoAtendimento.Apresentar(this, parametros, _activityResultLauncherEdicaoResultadoAtendimento.Launch);
    }

    private void NavegarParaDetalhe(DetalheAgendaParametros parametros)
    {
        // The parameters are kept so that the result callback knows which item was opened and can
        // refresh it.
        _parametrosDoDetalhe  = parametros;

        var intent = new Intent(this, typeof(DetalheAgenda));
        intent.PutExtra(DetalheAgenda.ChaveParametroModel, (int) parametros.Model);
        intent.PutExtra(DetalheAgenda.ChaveParametroModelId, parametros.ModelId);
        _activityResultLauncherDetalheAgenda.Launch(intent);
    }

    private void OnActivityResultDetalheAgenda(Intent intent, Result result)
    {
        // Without stored parameters there is nothing to refresh. Clearing them afterwards stops a
        // later result from notifying about the same item again.
        if (_parametrosDoDetalhe is null)
            return;
        
        if (_itensRealizadosAgendaFragment?.ViewModel?.ViewModelCore is {} listagem)
            TaskExceptions.TentarExecutar(listagem.NotificarAoRetornarDoDetalheAsync(_parametrosDoDetalhe));

        _parametrosDoDetalhe = null;
    }

    private void NavegarParaEdicaoPedido(int pedidoId)
    {
        // The pending args are cleared before navigating, so OnStart does not repeat a request
        // that has already been handled.
        ViewModel.ViewModelCore.NavegarParaEdicaoPedidoArgs = null;

        NavegarParaEdicaoPedidoPresenter.Apresentar(this, pedidoId);
    }

    private void NavegarParaNavegarParaListagemPedidos()
    {
        // The flag is reset first for the same reason as the order args. The orders menu item is
        // then marked for selection before the listing opens.
        ViewModel.ViewModelCore.NavegarParaListagemPedidosArgs = false;
        
        MenuAplicativo.ItemMenuParaSelecionar = Resource.Id.nav_pedidos;
        NavegarParaListagemPedidos.Executar(this, true);
    }

    private void AoNavegarParaConfiguracoesDeGps()
    {
        // This runs when the check-in view model raises its GPS-settings event, and the handler
        // exists only between OnStart and OnStop.
        global::App.Droid.Navegacao.NavegarParaConfiguracoesDeGps.Executar(this);
    }
        
    private void AoNavegarParaConfiguracoesDePermissaoAoLocal()
    {
        // This is raised by the check-in view model when location permission is needed, and it
        // opens the app's permission settings.
        global::App.Droid.Navegacao.NavegarParaPermissoesDoApp.Executar(this);
    }
}
