using System;
using System.Reactive;
using System.Reactive.Subjects;
using ReactiveUI;

namespace Core.Agenda.UI
{
    /// <summary>
    /// ViewModel that adds lifecycle methods to a ViewModel.
    /// </summary>
    public sealed class LifecycleViewModel : ReactiveObject, ICanActivate
    {
        /// <summary>
        /// Activation flag paired with subjects that turn each change of the flag into an Activated
        /// or Deactivated pulse.
        /// </summary>
        bool _isActivated;
        readonly Subject<Unit> _activated = new Subject<Unit>();
        readonly Subject<Unit> _deactivated = new Subject<Unit>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LifecycleViewModel"/> class.
        /// </summary>
        public LifecycleViewModel()
        {
            // WhenAnyValue emits the initial false, so Deactivated fires once at construction.
            // That happens before any external subscriber can attach, so subscribers do not see
            // it.
            this.WhenAnyValue(x => x.IsActivated)
                .Subscribe(isActivated =>
                {
                    if (isActivated)
                    {
                        _activated.OnNext(Unit.Default);
                    }
                    else
                    {
                        _deactivated.OnNext(Unit.Default);
                    }
                });
        }

        /// <summary>
        /// Whether the ViewModel is activated.
        /// </summary>
        public bool IsActivated
        {
            get => _isActivated;
            // RaiseAndSetIfChanged suppresses repeated values, so calling Activate twice raises
            // Activated only once.
            private set => this.RaiseAndSetIfChanged(ref _isActivated, value);
        }

        /// <summary>
        /// Gets an observable that indicates when this screen has been activated.
        /// </summary>
        public IObservable<Unit> Activated => _activated;

        /// <summary>
        /// Gets an observable that indicates when this screen has been deactivated.
        /// </summary>
        public IObservable<Unit> Deactivated => _deactivated;

        /// <summary>
        /// Activates the ViewModel.
        /// </summary>
        public void Activate() => IsActivated = true;

        /// <summary>
        /// Deactivates the ViewModel.
        /// </summary>
        public void Deactivate() => IsActivated = false;

        /// <summary>
        /// Binds to a parent lifecycle ViewModel - when the parent viewmodel is activated, this ViewModel will also
        /// be activated.
        /// </summary>
        /// <param name="parentLifecycle">The parent lifecycle ViewModel to bind to.</param>
        public void BindParent(LifecycleViewModel parentLifecycle)
        {
            // The subscription is never disposed, so the parent keeps this instance bound for its
            // lifetime. It emits at once, so the child takes on the parent's current state
            // immediately.
            parentLifecycle
                .WhenAnyValue(vm => vm.IsActivated)
                .BindTo(this, vm => vm.IsActivated);
        }
    }
}
