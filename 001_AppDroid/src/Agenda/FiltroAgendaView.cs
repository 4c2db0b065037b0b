/*
 * Wraps the inflated agenda filter layout. The constructor finds each field, wraps it in its view
 * class and binds every child lifecycle to this view's Lifecycle, so the children activate and
 * deactivate together. Assigning ViewModel hands each child its matching sub view model and then
 * rebuilds this view's own bindings. The rebuild also runs whenever Lifecycle.IsActivated changes,
 * so those bindings exist only while the view is active and has a view model.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Droid.Clientes;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Widget;
using App.Droid.Views;
using Core.Agenda;
using Core.Agenda.UI;
using Core.Infraestrutura;
using Google.Android.Material.AppBar;
using Google.Android.Material.TextField;
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveMarbles.ObservableEvents;
using Application = Android.App.Application;

namespace App.Droid.Agenda
{
    public sealed partial class FiltroAgendaView : IViewFor<FiltroAgendaViewModel>
    {
        public static int LayoutId => Resource.Layout.fragment_filtro_agenda;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        private IDisposable? _dataBindings;
        private FiltroAgendaViewModel? _viewModel;

        /// <summary>
        /// Private, so instances are created only through Inflate.
        /// </summary>
        private FiltroAgendaView(ViewGroup root)
        {
            Root = root;

            TopAppBar = new TopAppBarView(Root.FindViewById<AppBarLayout>(Resource.Id.topAppBarFiltrar)!);

            Cliente = new CampoEdicaoSelecaoClienteView(root.FindViewById<ViewGroup>(Resource.Id.contratante)!);

            MeioDeContato = SelectView.FromLayoutTemplate("Meio de contato", root.FindViewById<ViewGroup>(Resource.Id.meio_de_contato_filtro)!);

            // The container is kept as a property so the fragment can hide the whole route section
            // when access to it is lacking.
            RoteiroLayout = root.FindViewById<ViewGroup>(Resource.Id.roteiro)!;
            Roteiro = SelectView.FromLayoutTemplate("Roteiro", RoteiroLayout);

            Periodo =
                root.FindViewById<RadioGroup>(Resource.Id.grupo_de_botoes_filtro_periodo);

            PeriodoInicial =
                new CampoEdicaoDataView(
                    root.FindViewById<TextInputLayout>(Resource.Id.inputFiltrarPorData));

            PeriodoFinal =
                new CampoEdicaoDataView(
                    root.FindViewById<TextInputLayout>(Resource.Id.inputFiltrarAteData));

            Responsavel = SelectView.FromLayoutTemplate("Usuário responsável", root.FindViewById<ViewGroup>(Resource.Id.responsavel_filtro)!);

            LimparFiltros =
                new BotaoView(
                    root.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.reset_filter_button));

            BindLifecycleDosCampos();

            // WhenAnyValue also emits the current value on subscription, so AtualizarDataBinding
            // runs once during construction. ViewModel is still null at that point, so nothing is
            // bound.
            Lifecycle
                .WhenAnyValue(x => x.IsActivated)
                .Subscribe(_ => AtualizarDataBinding());
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (FiltroAgendaViewModel?)value;
        }

        public FiltroAgendaViewModel? ViewModel
        {
            get => _viewModel;
            // The value must not be null, because every child assignment below dereferences it.
            // Children receive their view models before this view rebinds.
            set
            {
                _viewModel = value;
                Cliente.ViewModel = _viewModel!.Cliente;
                MeioDeContato.AtribuirViewModel(_viewModel!.MeioDeContato);
                PeriodoInicial.ViewModel = _viewModel!.PeriodoInicial;
                PeriodoFinal.ViewModel = _viewModel!.PeriodoFinal;
                Responsavel.AtribuirViewModel(_viewModel!.Responsavel);
                Roteiro.AtribuirViewModel(_viewModel!.Roteiro);
                LimparFiltros.ViewModel = _viewModel!.LimparFiltros;
                AtualizarDataBinding();
            }
        }

        public Context Context => Root.Context!;

        public ViewGroup Root { get; }
        public TopAppBarView TopAppBar { get; }
        public CampoEdicaoSelecaoClienteView Cliente { get; }
        public SelectView MeioDeContato { get; }
        public SelectView Roteiro { get; }
        public ViewGroup RoteiroLayout { get; }
        public RadioGroup Periodo { get; }
        public CampoEdicaoDataView PeriodoInicial { get; }
        public CampoEdicaoDataView PeriodoFinal { get; }
        public SelectView Responsavel { get; }
        public BotaoView LimparFiltros { get; }

        /// <summary>
        /// The cast assumes the layout's root element is a ViewGroup. The fragment calls this with
        /// a null root and attachToRoot set to false.
        /// </summary>
        public static FiltroAgendaView Inflate(
            LayoutInflater layoutInflater,
            ViewGroup root,
            bool attachToRoot)
        {
            return new FiltroAgendaView(
                (ViewGroup)layoutInflater.Inflate(LayoutId, root, attachToRoot)!);
        }

        private void BindLifecycleDosCampos()
        {
            TopAppBar.Lifecycle.BindParent(Lifecycle);
            Cliente.Lifecycle.BindParent(Lifecycle);
            MeioDeContato.Lifecycle.BindParent(Lifecycle);
            Roteiro.Lifecycle.BindParent(Lifecycle);
            PeriodoInicial.Lifecycle.BindParent(Lifecycle);
            PeriodoFinal.Lifecycle.BindParent(Lifecycle);
            Responsavel.Lifecycle.BindParent(Lifecycle);
            LimparFiltros.Lifecycle.BindParent(Lifecycle);
        }

        private void AtualizarDataBinding()
        {
            // Disposing first means a deactivation or a view model change always removes the
            // previous bindings, even when the checks below then skip rebinding.
            _dataBindings?.Dispose();

            #pragma warning disable 67
            if (!Lifecycle.IsActivated) return;
            #pragma warning restore 67

            if (ViewModel is null) return;

            // Collected in a CompositeDisposable so the next call can release them all with a
            // single Dispose.
            _dataBindings = new CompositeDisposable
            {
                BindPeriodo(),
            };
        }
    }
}
