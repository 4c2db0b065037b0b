using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Activity.Result;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using App.Droid.Navegacao;
using App.Droid.Pedidos.ListagemPedidosRefactor;
using App.Droid.Utils.Componentes;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Core.Infraestrutura;
using Core.Pedidos;
using Core.Pedidos.ListagemPedidos;
using Core.Pedidos.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.ListagemPedidos.Fragments
{
    public class PedidosListaFragment : Fragment
    {
        private const string ChaveBundleClienteId = "ChaveBundleClienteId";
        /// <summary>
        /// Used only when an offline order is selected; it is null for instances made by the
        /// parameterless constructor or by NovaInstancia without a launcher.
        /// </summary>
        private readonly ActivityResultLauncher _activityResultLauncherEdicaoPedido;
        private RecyclerView _recyclerView;
        private PedidosAdapter _adapter;
        private CustomToggleButtonsArea.CustomToggleButton _botaoNaoEnviados;
        private ListagemDePedidoAndroidViewModel2 _viewModel { get; set; }
        /// <summary>
        /// Zero means no client restriction: AssinarEventosDaViewModel copies the client and the
        /// filter into the core only when this is nonzero, and only the (clienteId, launcher)
        /// constructor sets it.
        /// </summary>
        private readonly int _clienteId;
        private readonly FiltroPedidos _filtro;

        /// <summary>
        /// Android recreates fragments through the public parameterless constructor, which leaves
        /// the launcher null, _clienteId 0 and _filtro at its default.
        /// </summary>
        public PedidosListaFragment() { }

        private PedidosListaFragment(ActivityResultLauncher activityResultLauncherEdicaoPedido)
        {
            _activityResultLauncherEdicaoPedido = activityResultLauncherEdicaoPedido;
        }

        public PedidosListaFragment(int clienteId, ActivityResultLauncher activityResultLauncherEdicaoPedido)
        {
            _clienteId = clienteId;
            _activityResultLauncherEdicaoPedido = activityResultLauncherEdicaoPedido;
            _filtro = FiltroPedidos.Todos;
        }
        /// <summary>
        /// Arguments is assigned only for a non-null bundle, and nothing here reads a client id
        /// from it.
        /// </summary>
        public static PedidosListaFragment NovaInstancia(ActivityResultLauncher activityResultLauncherEdicaoPedido = null, Bundle bundle = null)
        {
            var instancia = new PedidosListaFragment(activityResultLauncherEdicaoPedido);

            if (bundle != null)
            {
                instancia.Arguments = bundle;
            }

            return instancia;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_pagina, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Must run before ConfigurarObservers and AssinarEventosDaViewModel, which both
            // dereference _viewModel.
            _viewModel = RequireActivity().ObterViewModel(() => new ListagemDePedidoAndroidViewModel2());

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _recyclerView?.SetLayoutManager(new LinearLayoutManager(RequireActivity()));

            _adapter = new PedidosAdapter(RequireActivity());
            #pragma warning disable CA1416
            _adapter.SetStateRestorationPolicy(RecyclerView.Adapter.StateRestorationPolicy.Prevent);
            #pragma warning restore CA1416

            _recyclerView?.SetAdapter(_adapter);

            // Observers use ViewLifecycleOwner, which exists only once the view has been created,
            // so they are registered here and not in OnCreate.
            ConfigurarObservers();

            AssinarEventosDaViewModel();
        }

        public override void OnStart()
        {
            base.OnStart();

            // OnStart runs every time the fragment becomes visible, so the load below guards
            // itself against refilling a populated list.
            CarregarListagemQuandoAbrirATela();
        }

        private void AssinarEventosDaViewModel()
        {
            _adapter.PedidoClicado += PedidoSelecionado;
            _adapter.PedidoExibidoNaPosicao += PedidoExibido;

            var viewModelCore = _viewModel.ViewModelCore;

            if (_clienteId != 0)
            {
                viewModelCore.ClienteId = _clienteId;
                viewModelCore.Filtro = _filtro;
            }

            viewModelCore.QuantidadeDePedidosNaoEnviadosAtualizada += ConfigurarBadgeDoAlertaDePedidosNaoEnviados;
        }

        private void CarregarListagemQuandoAbrirATela()
        {
            // If the core already has orders, for example when returning to the screen, the list
            // is left untouched. Otherwise the current empty list is pushed to LiveData and the
            // reload Task is handed to TaskExceptions.TentarExecutar without being awaited.
            if (_viewModel.ViewModelCore.Pedidos.Any())
            {
                return;
            }
            _viewModel.AtualizarListagemDePedidos(_viewModel.ViewModelCore.Pedidos);
            TaskExceptions.TentarExecutar(_viewModel.ViewModelCore.RecarregarTela());
        }

        private void PedidoSelecionado(PedidoUi pedido)
        {
            // Online orders open in viewing mode; offline orders open through the launcher so that
            // a result comes back to the registering activity.
            if (pedido.IsOnline)
            {
                NavegarParaEdicaoPedidoPresenter.ApresentarModoVisualizacao(RequireActivity(), pedido.ID);
            }
            else
            {
                NavegarParaEdicaoPedidoPresenter.ApresentarParaObterResultado(
                    RequireActivity(),
                    _activityResultLauncherEdicaoPedido.Launch,
                    pedido.ID,
                    false);
            }
        }

        private void PedidoExibido(int posicao)
        {
            _viewModel.ViewModelCore.NotificarItemDaAbaTodosReciclado(posicao);
        }

        private void ConfigurarObservers()
        {
            // Observers are bound to the fragment view lifecycle, so they are removed when the
            // view is destroyed.
            _viewModel.CoordinatorLayout.Observe(ViewLifecycleOwner, LiveDataObserverFactory.CreateLiveDataHolderObserver<View>(view =>
            {
                // An empty holder value is ignored, so no toggle buttons are built until a view
                // arrives.
                if (view == null) return;
                AdicionarLayoutDinamicamente(view);
            }));

            _viewModel.ApresentarLoading.Observe(ViewLifecycleOwner, LiveDataObserverFactory.CreateBooleanObserver(exibir =>
            {
                // Only true triggers the placeholder. ZerarListagemEApresentarLoading then passes
                // false to ExibirLoading, which this observer ignores.
                if (!exibir)
                    return;
                ZerarListagemEApresentarLoading();
            }));

            _viewModel.Pedidos.Observe(ViewLifecycleOwner, LiveDataObserverFactory.CreateLiveDataHolderObserver<List<PedidoUi>>(pedidos =>
            {
                _adapter.SubmitList(pedidos);
            }));
        }

        private void AdicionarLayoutDinamicamente(View view)
        {
            var estaNaAbaTodos = true;
            if (_viewModel != null)
            {
                estaNaAbaTodos = _viewModel.ViewModelCore.AbaSelecionada == ListagemPedidosViewModel.AbaSelecionadaEnum.TodosOsPedidos;
            }

            var componenteDaoToggle = (CustomToggleButtonsArea)view.FindViewById(Resource.Id.CustomToggleButtonsArea);

            // Clearing first keeps repeated emissions from stacking duplicate buttons.
            if (componenteDaoToggle != null && componenteDaoToggle.ChildCount > 0)
            {
                componenteDaoToggle.RemoveAllViews();
            }

            componenteDaoToggle?.AdicionarBotao("Todos", TodosPedidosClicado, estaNaAbaTodos);
            // Exactly one of the two buttons is marked selected. The second is kept so that badge
            // updates can reach it.
            _botaoNaoEnviados = componenteDaoToggle?.AdicionarBotao("Não enviados", NaoEnviadosClicado, !estaNaAbaTodos);
        }

        private void TodosPedidosClicado(object sender, EventArgs e)
        {
            // The filter is set before RecarregarListagem, so the reload uses the newly chosen
            // tab's filter.
            _viewModel.ViewModelCore.Filtro = FiltroPedidos.Todos;
            _viewModel.ViewModelCore.NotificarTodosOsPedidosClicado();
            ZerarListagemEApresentarLoading();
            _viewModel.RecarregarListagem();
        }

        private void NaoEnviadosClicado(object sender, EventArgs e)
        {
            _viewModel.ViewModelCore.Filtro = FiltroPedidos.Offline;
            _viewModel.ViewModelCore.NotificarNaoEnviadosClicado();
            ZerarListagemEApresentarLoading();
            _viewModel.RecarregarListagem();
        }

        private void ZerarListagemEApresentarLoading()
        {
            // A one-item list holding a loading placeholder replaces the stale orders until the
            // reload submits real ones.
            var pedidosPlaceholder = new List<PedidoUi>();
            pedidosPlaceholder.Add(PedidoUi.CriarPlaceholderDeLoading());
            _adapter.SubmitList(pedidosPlaceholder);
            _viewModel.ExibirLoading(false);
        }

        private void ConfigurarBadgeDoAlertaDePedidosNaoEnviados(object sender, EventArgs e)
        {
            // The null check covers count updates that arrive before the toggle buttons have been
            // built.
            _botaoNaoEnviados?.AtualizarBadge(_viewModel.ViewModelCore.QuantidadeDePedidosNaoEnviados);
        }

        public void RecarregarPedidoAsync(int registroID)
        {
            // The call is not awaited, and nothing happens before OnViewCreated has set
            // _viewModel.
            _viewModel?.ViewModelCore.RecarregarPedidoAsync(registroID);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            DesassinarEventosDaViewModel();
        }

        private void DesassinarEventosDaViewModel()
        {
            // Null checks cover a fragment destroyed without its view ever having been created.
            if (_adapter != null)
            {
                _adapter.PedidoClicado -= PedidoSelecionado;
                _adapter.PedidoExibidoNaPosicao -= PedidoExibido;
            }

            if (_viewModel != null)
            {
                _viewModel.ViewModelCore.QuantidadeDePedidosNaoEnviadosAtualizada -= ConfigurarBadgeDoAlertaDePedidosNaoEnviados;
            }
        }
    }
}
