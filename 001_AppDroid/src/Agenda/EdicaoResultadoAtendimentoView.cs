/*
 * Wraps the inflated layout for recording an appointment outcome. The constructor looks up the app
 * bar, confirmation message, client, details and result views and chains the child lifecycles
 * under its own. Setting ViewModel gives the client, title bar and result selector their
 * sub-models. The remaining bindings (red tint, confirmation message and two-way details text) are
 * rebuilt on each activation and disposed when the view deactivates or the model changes.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using App.Droid.Utils;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Widget;
using App.Droid.Utils.UI.Converters;
using App.Droid.Views;
using Core.Agenda.UI;
using Core.Infraestrutura;
using Google.Android.Material.AppBar;
using ReactiveUI;
using Content = Android.Content;

namespace App.Droid.Agenda
{
    public sealed class EdicaoResultadoAtendimentoView : IViewFor<EdicaoResultadoAtendimentoViewModel>, IActivatableView
    {
        private IDisposable _dataBindings;
        public AppCompatTextView MensagemDeConfirmacao { get; }
        public CampoDetalheView Cliente { get; }
        public static int LayoutId => Resource.Layout.inflater_edicao_resultado_atendimento;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        private EdicaoResultadoAtendimentoView(ViewGroup root)
        {
            Root = root;
            TopAppBar = new TopAppBarView(Root.FindViewById<AppBarLayout>(Resource.Id.app_bar));
            MensagemDeConfirmacao = Root.FindViewById<AppCompatTextView>(Resource.Id.mensagem_de_confirmacao);
            // Stays hidden until the confirmation-message binding sets its visibility.
            MensagemDeConfirmacao.Visibility = ViewStates.Gone;
            Cliente = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.cliente));
            Detalhes = Root.FindViewById<EditText>(Resource.Id.detalhes);

            var resultadoTextView = Root.FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.resultado);
            // Context reads Root.Context, so this step relies on Root having been assigned above.
            Resultado = new SelectView(new SelectViewModel("Resultado"), resultadoTextView, Context);

            BindLifecycleDosCampos();

            // Fires at once with the current IsActivated and again on each change.
            Lifecycle.WhenAnyValue(x => x.IsActivated).Subscribe(_ => AtualizarDataBinding());
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (EdicaoResultadoAtendimentoViewModel)value;
        }

        public EdicaoResultadoAtendimentoViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                Cliente.ViewModel = _viewModel.Cliente;
                TopAppBar.ViewModel = _viewModel.BarraDeTitulo;
                Resultado.AtribuirViewModel(_viewModel.Resultado);
                AtualizarDataBinding();
            }
        }

        public Content.Context Context => Root.Context!;
        public TopAppBarView TopAppBar { get; }

        public ViewGroup Root { get; }

        public EditText Detalhes { get; }

        public SelectView Resultado { get; }

        private EdicaoResultadoAtendimentoViewModel _viewModel;

        public static EdicaoResultadoAtendimentoView Inflate(LayoutInflater layoutInflater, ViewGroup? root,
            bool attachToRoot)
        {
            return new EdicaoResultadoAtendimentoView(
                (ViewGroup)layoutInflater.Inflate(LayoutId, root, attachToRoot)!
            );
        }

        private void BindLifecycleDosCampos()
        {
            TopAppBar.Lifecycle.BindParent(Lifecycle);
            Cliente.Lifecycle.BindParent(Lifecycle);
            Resultado.Lifecycle.BindParent(Lifecycle);
        }

        private void AtualizarDataBinding()
        {
            // Disposal comes first, so deactivation or a new model drops the previous
            // subscriptions before any new ones are made.
            _dataBindings?.Dispose();

            if(!Lifecycle.IsActivated)
                return;

            _dataBindings = new CompositeDisposable()
            {
                BindTopAppBar(),
                BindMensagemDeConfirmacao(),
                BindDetalhes(),
            };
        }

        private IDisposable BindTopAppBar()
        {
            // Only true values pass the filter. The app bar is tinted red when the flag becomes
            // true, and a later false leaves the tint in place.
            return ViewModel.WhenAnyValue(vm => vm.EhFluxoDeRegistrarMotivoDoCancelamento)
                .Where(valor => valor)
                .Subscribe(_ => TopAppBar.Root.AtribuirBackgroundTintColor(Resource.Color.Red));
        }

        private IDisposable BindMensagemDeConfirmacao()
        {
            // Both bindings read the same MensagemDeConfirmacao string. One turns it into the text
            // view's visibility through StringParaViewState, and the other copies it as text.
            return new CompositeDisposable()
            {
                this.OneWayBind(ViewModel, vm => vm.MensagemDeConfirmacao, view => view.MensagemDeConfirmacao.Visibility,
                    ConversoresDeValor.StringParaViewState),
                this.OneWayBind(ViewModel, vm => vm.MensagemDeConfirmacao, view => view.MensagemDeConfirmacao.Text),
            };
        }

        private IDisposable BindDetalhes()
        {
            // This binding is two-way: edits in the EditText update Detalhes, and model changes
            // update the text.
            return this.Bind(ViewModel, vm => vm.Detalhes, view => view.Detalhes.Text);
        }
    }
}
