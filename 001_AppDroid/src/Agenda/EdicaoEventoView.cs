/*
 * Wraps the inflated event-editing layout. The constructor finds each field's child view by id,
 * wraps it in a field view and binds every field's lifecycle under this view's Lifecycle. Setting
 * ViewModel gives each field its part of the core model. Both that setter and every change of
 * IsActivated rebuild the view-level bindings, which exist only while the view is activated.
 */
using System;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Core.Agenda.UI;
using Google.Android.Material.AppBar;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using ReactiveUI;
using App.Droid.Clientes;
using App.Droid.Utils.UI;
using Android.Content;
using System.Reactive.Disposables;
using App.Droid.Views;

namespace App.Droid.Agenda
{
    public sealed class EdicaoEventoView : IViewFor<EdicaoEventoViewModel>, IActivatableView
    {
        public static int LayoutId => Resource.Layout.inflater_edicao_evento;
        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        private IDisposable _dataBindings;

        /// <summary>
        /// Root is assigned first because every lookup goes through it.
        /// </summary>
        private EdicaoEventoView(ViewGroup root)
        {
            Root = root;
            TopAppBar = new TopAppBarView(Root.FindViewById<AppBarLayout>(Resource.Id.app_bar));
            Cliente = new CampoEdicaoSelecaoClienteView(Root.FindViewById<ViewGroup>(Resource.Id.cliente));
            Data = new CampoEdicaoDataView(Root.FindViewById<TextInputLayout>(Resource.Id.data));
            Hora = new CampoEdicaoHoraView(Root.FindViewById<TextInputLayout>(Resource.Id.hora));
            MeioDeContato = SelectView.FromLayoutTemplate("Meio de contato", Root.FindViewById<ViewGroup>(Resource.Id.meio_de_contato));
            Detalhes = new CampoEdicaoTextoView(Root.FindViewById<TextInputLayout>(Resource.Id.detalhes));
            Responsavel = SelectView.FromLayoutTemplate("Usuário responsável", Root.FindViewById<ViewGroup>(Resource.Id.responsavel));

            // Fields activate and deactivate with this view, so their own bindings follow the
            // activity's OnResume and OnPause.
            BindLifecycleDosCampos();

            // WhenAnyValue also fires immediately with the current value, so the bindings are
            // evaluated once during construction.
            Lifecycle.WhenAnyValue(x => x.IsActivated).Subscribe(_ => AtualizarDataBinding());
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = ((EdicaoEventoViewModel)value)!;
        }

        public EdicaoEventoViewModel ViewModel
        {
            get => _viewModel;
            // Sub-view models are assigned before the bindings are rebuilt, so the rebuilt
            // bindings see the new model.
            set
            {
                _viewModel = value;
                TopAppBar.ViewModel = _viewModel.BarraDeTitulo;
                Cliente.ViewModel = _viewModel.Cliente;
                Data.ViewModel = _viewModel.Data;
                Hora.ViewModel = _viewModel.Hora;
                MeioDeContato.AtribuirViewModel(_viewModel.MeioDeContato);
                Detalhes.ViewModel = _viewModel.Detalhes;
                Responsavel.AtribuirViewModel(_viewModel.Responsavel);

                AtualizarDataBinding();
            }
        }

        public Context Context => Root.Context!;
        public ViewGroup Root { get; }
        public TopAppBarView TopAppBar { get; }
        public CampoEdicaoSelecaoClienteView Cliente { get; }
        public CampoEdicaoDataView Data { get; }
        public CampoEdicaoHoraView Hora { get; }
        public SelectView MeioDeContato { get; }
        public CampoEdicaoTextoView Detalhes { get; }
        public SelectView Responsavel { get; }

        private EdicaoEventoViewModel _viewModel;

        /// <summary>
        /// The cast requires the layout's root to be a ViewGroup. With root null and attachToRoot
        /// false, as the activity calls it, Inflate returns that layout root unattached and ready
        /// for SetContentView.
        /// </summary>
        public static EdicaoEventoView Inflate(LayoutInflater layoutInflater, ViewGroup? root,
            bool attachToRoot)
        {
            return new EdicaoEventoView(
                (ViewGroup)layoutInflater.Inflate(LayoutId, root, attachToRoot)!
            );
        }

        private void BindLifecycleDosCampos()
        {
            TopAppBar.Lifecycle.BindParent(Lifecycle);
            Cliente.Lifecycle.BindParent(Lifecycle);
            Data.Lifecycle.BindParent(Lifecycle);
            Hora.Lifecycle.BindParent(Lifecycle);
            MeioDeContato.Lifecycle.BindParent(Lifecycle);
            Detalhes.Lifecycle.BindParent(Lifecycle);
            Responsavel.Lifecycle.BindParent(Lifecycle);
        }

        private void AtualizarDataBinding()
        {
            // Old bindings are disposed first, so a model change or a deactivation drops
            // subscriptions to the previous model before anything else happens.
            _dataBindings?.Dispose();

            if (!Lifecycle.IsActivated)
                return;

            _dataBindings = new CompositeDisposable
            {

            };
        }
    }
}
