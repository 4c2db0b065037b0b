/*
 * Bottom sheet dialog that shows the agenda filter form. Make serializes the starting filter into
 * Arguments, and ViewModelFactory deserializes it when the Android view model is created.
 * OnCreateView inflates FiltroAgendaView and ties its lifecycle to LifecycleViewModel, which
 * OnResume activates and OnPause deactivates. While the fragment is active, the navigation
 * services are routed here. A client-selection request opens the client list, whose result comes
 * back through OnActivityResult. An apply request hands the filter to ListagemAgenda and closes
 * the sheet. The view model's state is saved to and restored from the instance Bundle.
 */
using System;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using AndroidX.Fragment.App;
using App.Droid.Clientes;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using Core.Agenda;
using Core.Agenda.UI;
using Core.Infraestrutura;
using Google.Android.Material.BottomSheet;
using ReactiveUI;
using Application = Android.App.Application;

namespace App.Droid.Agenda
{
    public sealed class FiltroAgendaFragment :
        BottomSheetDialogFragment,
        IViewFor<FiltroAgendaAndroidViewModel>,
        ICanActivate
    {
        public const string FragmentTag = "FiltroAgendaFragment";
        /// <summary>
        /// Identifies the client-list result in OnActivityResult.
        /// </summary>
        private const int RequestCodeListagemClientes = 1;

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (FiltroAgendaAndroidViewModel?)value;
        }

        public FiltroAgendaView? ViewBinding { get; set; }
        public FiltroAgendaAndroidViewModel? ViewModel { get; set; }

        public LifecycleViewModel LifecycleViewModel { get; } = new LifecycleViewModel();

        public IObservable<System.Reactive.Unit> Activated => LifecycleViewModel.Activated;
        public IObservable<System.Reactive.Unit> Deactivated => LifecycleViewModel.Deactivated;

        /// <summary>
        /// Stores the filter in Arguments rather than in a field, so a fragment the system
        /// recreates gets the same parameters back.
        /// </summary>
        public static FiltroAgendaFragment Make(FiltroDaAgenda parametros)
        {
            var argumentos = new Android.OS.Bundle();
            var info = SerializationInfoExtensions.Make();
            parametros.Preservar(info);
            argumentos.PreservarSerializationInfo(info);

            var fragment = new FiltroAgendaFragment { Arguments = argumentos };
            return fragment;
        }

        /// <summary>
        /// Rebuilds the FiltroDaAgenda from the keys it declares, reading them from the Arguments
        /// set by Make.
        /// </summary>
        private FiltroAgendaAndroidViewModel ViewModelFactory()
        {
            var parametros = new FiltroDaAgenda();
            var info = SerializationInfoExtensions.Make();
            Arguments!.RestaurarSerializationInfo(
                info,
                FiltroDaAgenda.ChavesDeRestauracao);
            parametros.Restaurar(info);

            return new FiltroAgendaAndroidViewModel(parametros);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle? savedInstanceState)
        {
            // Inflated with no parent and not attached, because the dialog attaches the returned
            // root. Binding the view's lifecycle here makes its bindings follow OnResume and
            // OnPause.
            ViewBinding = FiltroAgendaView.Inflate(LayoutInflater, null!, false);
            ViewBinding.Lifecycle.BindParent(LifecycleViewModel);
            return ViewBinding.Root!;
        }

        public override void OnViewCreated(View view, Android.OS.Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            ViewModel =
                ViewModelProviderFactoryGetViewModel.ObterViewModel(
                    this,
                    ViewModelFactory);

            // ViewBinding was created in OnCreateView, which runs before OnViewCreated. This
            // assignment hands each field its sub view model.
            ViewBinding.ViewModel = ViewModel.ViewModelCore;

            InitTopActionBar();
            // Reads PossuiAcessoAoRoteiro, so it must run after ViewModel is assigned.
            DefinirVisibilidadeDoFiltroDeRoteiro();

            // Activation comes from ICanActivate, so the navigation handlers are registered on
            // every resume and released on every pause.
            this.WhenActivated(disposable =>
            {
                BindNavegacaoSelecaoDeClientes().DisposeWith(disposable);
                BindNavegacaoAplicarFiltro().DisposeWith(disposable);
            });
        }

        public override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            // ViewModel is still null if state is saved before OnViewCreated has run.
            ViewModel?.OnSaveInstanceState(outState);
            base.OnSaveInstanceState(outState);
        }

        public override void OnViewStateRestored(Android.OS.Bundle? savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);
            // The Bundle is null on first creation, when there is nothing to restore.
            if (savedInstanceState is null) return;

            ViewModel?.OnRestoreInstanceState(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Expands the sheet on every resume. SkipCollapsed makes a downward drag hide the
            // sheet instead of stopping at the peek height.
            ApresentarEmTelaCheia();
            LifecycleViewModel.Activate();
        }

        public override void OnPause()
        {
            base.OnPause();
            LifecycleViewModel.Deactivate();
        }

        private void InitTopActionBar()
        {
            if (ViewBinding is null)
            {
                return;
            }

            ViewBinding.TopAppBar.RegistrarEventoBotaoVoltar(this);

            ViewBinding.TopAppBar.Toolbar.MenuItemClick +=
                (_, args) =>
                {
                    if (args.Item?.ItemId == Resource.Id.action_apply_filter_db)
                        ViewModel?.ViewModelCore.AplicarCommand.Execute();
                };
        }

        private void DefinirVisibilidadeDoFiltroDeRoteiro()
        {
            if (ViewModel!.ViewModelCore.PossuiAcessoAoRoteiro)
            {
                return;
            }

            ViewBinding!.RoteiroLayout.Visibility = ViewStates.Gone;
        }

        private void ApresentarEmTelaCheia()
        {
            // The bottom sheet behavior is attached to the container that holds the fragment's
            // view, which is why the view's parent is used.
            BottomSheetBehavior? behavior = BottomSheetBehavior.From(View!.Parent as View);
            if (behavior is null) return;
            behavior.SkipCollapsed = true;
            behavior.State = BottomSheetBehavior.StateExpanded;
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent? data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only the presence of data is checked. If the extra is missing, 0 is passed as the
            // client id.
            if (RequestCodeListagemClientes == requestCode && data is not null)
            {
                var clienteId = data.GetIntExtra("RegistroSelecionado", 0);
                ViewModel?.ViewModelCore.SelecionarClienteCommand.Execute(clienteId);
            }
        }

        private IDisposable BindNavegacaoSelecaoDeClientes()
        {
            // The handler ignores its Unit argument and opens the client list. The returned
            // disposable unregisters the handler when the fragment deactivates.
            ViewModel.NavegacaoSelecaoDeClientes.NotificarActivityAtiva(
                x => NavegarParaSelecaoDeClientes());

            return Disposable.Create(
                ViewModel!.NavegacaoSelecaoDeClientes.NotificarActivityInativa);
        }

        private void NavegarParaSelecaoDeClientes()
        {
            ListagemClientes.ApresentarSelecaoClienteParaAgenda(
                this,
                RequestCodeListagemClientes);
        }

        private IDisposable BindNavegacaoAplicarFiltro()
        {
            ViewModel.NavegacaoAplicarFiltro.NotificarActivityAtiva(NavegarParaAplicarFiltro);

            return Disposable.Create(
                ViewModel!.NavegacaoAplicarFiltro.NotificarActivityInativa);
        }

        /// <summary>
        /// Delivers the filter only when the host activity is a ListagemAgenda. The sheet is
        /// dismissed in every case.
        /// </summary>
        private void NavegarParaAplicarFiltro(FiltroDaAgenda filtro)
        {
            if (RequireActivity() is ListagemAgenda agenda)
            {
                agenda.AplicarFiltro(filtro);
            }

            Dismiss();
        }
    }
}
