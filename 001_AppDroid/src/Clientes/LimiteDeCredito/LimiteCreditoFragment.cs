/*
 * Fragment for the credit-limit screen that connects the toolbar, a RecyclerView and the loading
 * and error views to LimiteCreditoViewModelAndroid. OnViewCreated runs setup in a fixed order and
 * ends by starting the first load. Loading goes through ConfigurarSecoes, which checks
 * connectivity, logs a metric and starts the view model's async load. Results come back only
 * through the three observed LiveData values: screen state, list sections and toolbar names. The
 * error view's retry button re-enters ConfigurarSecoes, so every retry repeats the connectivity
 * check and the metric event.
 */
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Metricas.Interfaces;
using App.Droid.Metricas;
using System;
using System.Collections.Generic;
using Android.Content;
using Object = Java.Lang.Object;
using App.Droid.Clientes.LimiteDeCredito.ViewHolders;
using App.Droid.Clientes.LimiteDeCredito.Models;
using App.Droid.Extensions;

namespace App.Droid.Clientes.LimiteDeCredito
{
    public class LimiteCreditoFragment : AndroidX.Fragment.App.Fragment
    {
        private IMetricas _metricas;
        private IConexaoInternet _conexaoInternet;

        /// <summary>
        /// Intent extra key for the client id; a missing extra yields 0 in InicializarViewModel.
        /// </summary>
        private const string ChaveClienteId = "ClienteID";
        /// <summary>
        /// Public because the view model uses these same constants as keys of its toolbar
        /// dictionary, which the Toolbar observer reads back; they are also the intent extra names.
        /// </summary>
        public const string ChaveNomeFantasia = "NomeFantasia";
        public const string ChaveRazaoSocial = "RazaoSocial";

        private LimiteCreditoViewModelAndroid _viewModel;

        private RecyclerView _rvLimitesDeCredito;
        private LimitesDeCreditoAdapter _adapter;
        private Android.Widget.TextView _tvNomeFantasia;
        private Android.Widget.TextView _tvRazaoSocial;

        private Utils.Componentes.Estados.CarregamentoView _cvCarregamento;
        private Utils.Componentes.Estados.ErroView _evErro;


        public LimiteCreditoFragment() { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this the fragment receives no OnOptionsItemSelected calls, so the toolbar's
            // up arrow would not close the activity.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_limite_credito, container, false);
            return view;
        }

        /// <summary>
        /// Order matters: InicializarDependencias must run before ConfigurarSecoes reads
        /// _conexaoInternet and _metricas. InicializarLayouts must run before the adapter and
        /// observers touch the views. The view model must exist before the observers and the load
        /// use it.
        /// </summary>
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            InicializarDependencias();
            ConfigurarToolbar(view);
            InicializarLayouts(view);
            InicializarViewModel();
            ConfigurarRecyclerView();
            ConfigurarObservers();
            ConfigurarSecoes();
        }

        private void InicializarDependencias()
        {
            _metricas = MetricasAndroidFactory.Make(Context);
            _conexaoInternet = new ConexaoInternet(Context);
        }

        private void ConfigurarToolbar(View view)
        {
            var toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // The cast throws if the host activity is not an AppCompatActivity, which
            // SetSupportActionBar requires.
            var activity = (AppCompatActivity)(RequireActivity());
            activity.SetSupportActionBar(toolbar);
            activity.SupportActionBar?.SetHomeAsUpIndicator(Resource.Drawable.ic_voltar);
            activity.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
            activity.SupportActionBar?.SetDisplayShowHomeEnabled(true);
        }

        private void InicializarViewModel()
        {
            // Missing extras give clienteId 0 and null names; nothing is checked here.
            var clienteId = RequireActivity().Intent.GetIntExtra(ChaveClienteId, 0);
            var nomeFantasia = RequireActivity().Intent.GetStringExtra(ChaveNomeFantasia);
            var razaoSocial = RequireActivity().Intent.GetStringExtra(ChaveRazaoSocial);

            // The lambda captures the three extras and is handed to the provider helper as the way
            // to build the view model.
            _viewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel<LimiteCreditoViewModelAndroid>(this, () =>
                new LimiteCreditoViewModelAndroid(clienteId, nomeFantasia, razaoSocial));
        }

        private void InicializarLayouts(View view)
        {
            _rvLimitesDeCredito = view.FindViewById<RecyclerView>(Resource.Id.rvLimitesDeCredito);
            _cvCarregamento = view.FindViewById<Utils.Componentes.Estados.CarregamentoView>(Resource.Id.cvCarregamento);
            _evErro = view.FindViewById<Utils.Componentes.Estados.ErroView>(Resource.Id.evErro);
            _tvNomeFantasia = view.FindViewById<Android.Widget.TextView>(Resource.Id.tvNomeFantasia);
            _tvRazaoSocial = view.FindViewById<Android.Widget.TextView>(Resource.Id.tvRazaoSocial);
        }

        private void ConfigurarRecyclerView()
        {
            // The adapter starts empty and keeps this list; each Secoes update replaces its
            // contents through Atualizar.
            _adapter = new LimitesDeCreditoAdapter(new List<LimiteCreditoItemBase>());
            _rvLimitesDeCredito.SetAdapter(_adapter);
        }


        private void ConfigurarObservers()
        {
            _viewModel.EstadoTela.Observe(
                this,
                LiveDataObserverFactory.CreateLiveDataHolderObserver<UiState>(state =>
                {
                    // Carregando and Sucesso leave _evErro as it is; on the retry path
                    // ClickTentarNovamente hides it before reloading.
                    switch (state)
                    {
                        case UiState.Carregando:
                            ConfigurarLayoutCarregamento();
                            _rvLimitesDeCredito.ExibirView(false);
                            break;
                        case UiState.Sucesso:
                            _cvCarregamento.ExibirView(false);
                            _rvLimitesDeCredito.ExibirView(true);
                            break;
                        case UiState.Erro erro:
                            _cvCarregamento.ExibirView(false);
                            _rvLimitesDeCredito.ExibirView(false);
                            ConfigurarMensagemErro(erro);
                            break;
                    }
                }));
            // The holder starts with a null value, so that first delivery is skipped rather than
            // clearing the list.
            _viewModel.Secoes.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<List<LimiteCreditoItemBase>>(secoes =>
            {
                if (secoes != null)
                {
                    _adapter.Atualizar(secoes);
                }
            }));
            _viewModel.Toolbar.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<Dictionary<string, string>>(toolbar =>
            {
                // Skips the initial null holder and an empty dictionary.
                if (toolbar == null || toolbar.None())
                {
                    return;
                }
                // A missing key shows an empty string, while a key stored with a null value (from
                // a missing intent extra) passes null through.
                _tvNomeFantasia.Text = toolbar.TryGetValue(ChaveNomeFantasia, out string? nomeFantasia) ? nomeFantasia : string.Empty;
                _tvRazaoSocial.Text = toolbar.TryGetValue(ChaveRazaoSocial, out string? razaoSocial) ? razaoSocial : string.Empty;
            }));
        }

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
            // Removing before adding keeps exactly one handler attached, because this runs on
            // every error. Without it, each retry would call ClickTentarNovamente once more for
            // each earlier error.
            _evErro.AcaoBotao -= ClickTentarNovamente;
            _evErro.AcaoBotao += ClickTentarNovamente;
            _evErro.ExibirView(true);
        }

        private void ClickTentarNovamente()
        {
            _evErro.ExibirView(false);
            ConfigurarSecoes();
        }

        private void ConfigurarSecoes()
        {
            // Connectivity is read once, both logged with the event and passed to the view model,
            // which shows a connection error without calling the service when it is false.
            var possuiConexaoInternet = _conexaoInternet.PossuiConexaoInternet();
            _metricas.LogarEvento("consultou_limites_de_credito", Sessao.sessao.EmpresaLogada.ID, possuiConexaoInternet);
            // The load task is handed to TentarExecutar rather than awaited here; the screen
            // learns the outcome only through EstadoTela.
            TaskExceptions.TentarExecutar(_viewModel.CarregarDadosAsync(possuiConexaoInternet));
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow closes the whole activity, and the call still falls through to the base
            // implementation.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                RequireActivity().Finish();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
