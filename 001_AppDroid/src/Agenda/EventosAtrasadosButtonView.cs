/*
 * Drives the visibility, text and clickability of an overdue-events button and its divider from an
 * EventosAtrasadosButtonViewModel. Assigning ViewModel rebuilds the bindings inside
 * Lifecycle.WhenActivated, so Lifecycle must already be set by then. The view model's Visivel flag
 * feeds the view's own Visibility property, and both the button and the divider follow that
 * property. Hiding takes effect at once. Showing waits for twice DuracaoDaAnimacaoDeTrocaDeAba, so
 * a tab-switch animation can finish first. Clicks are forwarded to NotificarClique.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using App.Droid.Utils.UI.Converters;
using Core.Agenda.UI;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;

namespace App.Droid.Agenda
{
    public class EventosAtrasadosButtonView : ReactiveObject, IViewFor<EventosAtrasadosButtonViewModel>
    {
        private EventosAtrasadosButtonViewModel? _viewModel;
        private IDisposable _dataBindings = System.Reactive.Disposables.Disposable.Empty;
        /// <summary>
        /// Starts as Gone, so the button and divider stay hidden until the view model reports
        /// Visivel as true.
        /// </summary>
        private ViewStates _visibility = ViewStates.Gone;

        /// <summary>
        /// With the default of zero, the show path in BindVisibility has no delay. The hide path
        /// never uses this value.
        /// </summary>
        public TimeSpan DuracaoDaAnimacaoDeTrocaDeAba { get; set; } = TimeSpan.Zero;

        public EventosAtrasadosButtonView(ViewGroup root)
        {
            Button = root.FindViewById<Button>(Resource.Id.button_inadimplencia)!;
            Divider = root.FindViewById<View>(Resource.Id.divider_botao_inadimplencia)!;
        }

        public ViewStates Visibility
        {
            get => _visibility;
            // RaiseAndSetIfChanged notifies only on a real change. The WhenAnyValue bindings in
            // BindEventosAtrasados observe that notification to copy the state onto Button and
            // Divider.
            set => this.RaiseAndSetIfChanged(ref _visibility, value);
        }

        public Button Button { get; }

        public View Divider { get; }

        /// <summary>
        /// Must be assigned before ViewModel, because the ViewModel setter calls
        /// Lifecycle.WhenActivated straight away.
        /// </summary>
        public IActivatableView Lifecycle { get; set; } = null!;

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (EventosAtrasadosButtonViewModel?)value;
        }

        public EventosAtrasadosButtonViewModel? ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                AtualizarDataBinding();
            }
        }

        private void AtualizarDataBinding()
        {
            // Releases the activation subscription made for the previous view model, so two sets
            // of bindings never run side by side.
            _dataBindings?.Dispose();
            _dataBindings = Lifecycle.WhenActivated(disposable =>
            {
                BindVisibility().DisposeWith(disposable);
                BindEventosAtrasados().DisposeWith(disposable);
            });
        }

        private IDisposable BindVisibility()
        {
            // False values hide the views immediately on the thread that raised the change.
            var disposeFinishExit =
                ViewModel!.WhenAnyValue(vm => vm.Visivel)
                    .Where(value => !value)
                    .Subscribe(value =>
                    {
                        Visibility = ConversoresDeValor.BooleanoParaViewState(value);
                    });

            // True values are delayed on the task pool and then moved back to the main thread,
            // because the Visibility setter ends up changing Android views. For example, a 300 ms
            // animation gives a 600 ms delay. The handler re-reads ViewModel.Visivel instead of
            // the delayed value, so a flag that turned false during the wait keeps the views
            // hidden.
            var disposeStarExit =
                ViewModel!.WhenAnyValue(vm => vm.Visivel)
                    .Where(value => value)
                    .Delay(DuracaoDaAnimacaoDeTrocaDeAba * 2, RxApp.TaskpoolScheduler)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(_ =>
                    {
                        Visibility = ConversoresDeValor.BooleanoParaViewState(ViewModel.Visivel);
                    });

            return new System.Reactive.Disposables.CompositeDisposable
            {
                disposeFinishExit,
                disposeStarExit
            };
        }

        private IDisposable BindEventosAtrasados()
        {
            var disposable = new System.Reactive.Disposables.CompositeDisposable();

            disposable.Add(
                this.WhenAnyValue(view => view.Visibility)
                    .BindTo(Button, view => view.Visibility));

            disposable.Add(
                this.WhenAnyValue(view => view.Visibility)
                    .BindTo(Divider, view => view.Visibility));

            // Attaching the click listener makes the button clickable, so it comes before the
            // Clickable binding, which then has the last word.
            disposable.Add(
                Button.Events().Click.Subscribe(_ => { ViewModel!.NotificarClique(); }));

            disposable.Add(
                this.OneWayBind(ViewModel,
                    model => model.Habilitado,
                    view => view.Button.Clickable));

            disposable.Add(
                this.OneWayBind(ViewModel,
                    model => model.Texto,
                    view => view.Button.Text));

            return disposable;
        }
    }
}
