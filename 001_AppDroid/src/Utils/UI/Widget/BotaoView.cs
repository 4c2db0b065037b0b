/*
 * Binds a MaterialButton to a BotaoViewModel with ReactiveUI. The button shows the model's name,
 * clickable state and visibility, and a click runs the model's ExecutarAsync. Bindings exist only
 * while Lifecycle is activated and are rebuilt whenever activation or the view model changes.
 */
using Android.Views;
using ReactiveUI;
using ReactiveMarbles.ObservableEvents;
using Core.Agenda.UI;
using System;
using System.Reactive.Disposables;
using Google.Android.Material.Button;
using Core.Infraestrutura.UI;

using static App.Droid.Utils.UI.Converters.ConversoresDeValor;
using static Core.Infraestrutura.TaskExceptions;

namespace App.Droid.Utils.UI.Widget
{
    public sealed class BotaoView : IViewFor<BotaoViewModel>
    {
        private IDisposable _dataBindings;
        private BotaoViewModel _viewModel;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        public BotaoView(MaterialButton materialButton)
        {
            MaterialButton = materialButton;

            // WhenAnyValue emits the current value at once, so the first binding update also runs
            // during construction.
            Lifecycle.WhenAnyValue(x => x.IsActivated).Subscribe(_ => AtualizarDataBinding());
        }

        /// <summary>
        /// The cast throws if a view model of another type is assigned through the interface.
        /// </summary>
        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (BotaoViewModel)value; }

        public BotaoViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;

                AtualizarDataBinding();
            }
        }

        public MaterialButton MaterialButton { get; }

        /// <summary>
        /// Realizamos a criação dos bindings aqui para garantir que os bindings só estão ativos quando essa View
        /// estiver pronta para receber e exibir a informação.
        /// </summary>
        private void AtualizarDataBinding()
        {
            // Old bindings, the click subscription among them, are disposed before new ones are
            // made, so this class never leaves two click handlers on the button.
            _dataBindings?.Dispose();

            // While inactive, bindings stay disposed until the next activation change runs this
            // method again.
            if (!Lifecycle.IsActivated)
                return;

            _dataBindings = new CompositeDisposable
            {
                BindText(),
                BindClickable(),
                BindVisibility(),
                BindClick()
            };
        }

        private IDisposable BindText() => this.OneWayBind(ViewModel, vm => vm.Nome, view => view.MaterialButton.Text);

        private IDisposable BindClickable() => this.OneWayBind(ViewModel, vm => vm.Clicavel, view => view.MaterialButton.Clickable);

        private IDisposable BindVisibility() => this.OneWayBind(ViewModel, vm => vm.Visivel, view => view.MaterialButton.Visibility, BooleanoParaViewState);

        private IDisposable BindClick()
        {
            return MaterialButton
                    .Events().Click.Subscribe(_ => ViewModel.ExecutarAsync().TentarExecutar());
        }
    }
}
