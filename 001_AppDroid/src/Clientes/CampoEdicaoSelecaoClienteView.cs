/*
 * A client-selection form field that binds a CampoEdicaoSelecaoClienteViewModel to a label, a
 * name, a razão social line and a ViewSwitcher that toggles between the empty and filled layouts.
 * Bindings exist only while Lifecycle reports activated. Both an activation change and setting
 * ViewModel rebuild them, disposing the previous set first. Tapping the root runs
 * ApresentarSelecaoDeClientesCommand, and the root stops accepting taps while
 * SelecionarClienteCommand is executing.
 */
using System;
using System.Reactive.Disposables;
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Converters;
using App.Droid.Utils.Widget;
using Core.Agenda.UI;
using Core.Clientes.UI;
using ReactiveUI;
using System.Reactive.Linq;

namespace App.Droid.Clientes
{
    public class CampoEdicaoSelecaoClienteView : IViewFor<CampoEdicaoSelecaoClienteViewModel>, IActivatableView
    {
        /// <summary>
        /// Holds the whole current set of subscriptions so one Dispose tears all of them down.
        /// </summary>
        private IDisposable _dataBindings;
        private CampoEdicaoSelecaoClienteViewModel _viewModel;

        public static int LayoutId => Resource.Layout.view_campo_edicao_selecao_cliente;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        public CampoEdicaoSelecaoClienteView(ViewGroup root)
        {
            Root = root;
            ConteudoSwitcher = Root.FindViewById<ViewSwitcher>(Resource.Id.switcher_conteudo);
            Label = Root.FindViewById<TextView>(Resource.Id.label);
            Nome = Root.FindViewById<TextView>(Resource.Id.nome);
            RazaoSocial = Root.FindViewById<TextView>(Resource.Id.razaoSocial);

            // Each change of IsActivated rebuilds the bindings or leaves them disposed;
            // WhenAnyValue also emits the current value on subscribe.
            Lifecycle.WhenAnyValue(x => x.IsActivated)
                .Subscribe(_ => AtualizarDataBinding());
        }

        object IViewFor.ViewModel {
            get => ViewModel;
            set => ViewModel = (CampoEdicaoSelecaoClienteViewModel) value;
        }
        public CampoEdicaoSelecaoClienteViewModel ViewModel {
            get => _viewModel;
            set {
                _viewModel = value;
                AtualizarDataBinding();
            }
        }

        public Context Context => Root.Context;
        public ViewGroup Root { get; }
        public ViewSwitcher ConteudoSwitcher { get; }
        public TextView Label { get; }
        public TextView Nome { get; }
        public TextView RazaoSocial { get; }

        private void AtualizarDataBinding()
        {
            _dataBindings?.Dispose();
            // When inactive, the method stops right after disposing, which leaves the view
            // unbound.
            if (!Lifecycle.IsActivated) {
                return;
            }

            _dataBindings = new CompositeDisposable {
                BindRoot(),
                BindConteudoSwitcher(),
                BindLabel(),
                BindNome(),
                BindRazaoSocial(),
                BindClick(),
            };
        }

        private IDisposable BindRoot()
        {
            // Clickability is the inverse of IsExecuting, which blocks repeated taps while a
            // selection is running.
            return ViewModel.SelecionarClienteCommand.IsExecuting
                .Select(isExecuting => !isExecuting)
                .BindTo(Root, view => view.Clickable);
        }

        private IDisposable BindConteudoSwitcher() =>
            ViewModel.WhenAnyValue(vm => vm.Preenchido)
                .Subscribe(preenchido => {
                    // Filled shows the switcher's second child and empty shows the first, so the
                    // order of those children in the layout matters.
                    if (preenchido) {
                        ApresentarClientePreenchido();
                    }
                    else {
                        ApresentarClienteVazio();
                    }
                });

        private void ApresentarClientePreenchido() => ConteudoSwitcher.ApresentarSegundaView();

        private void ApresentarClienteVazio() => ConteudoSwitcher.ApresentarPrimeiraView();

        private IDisposable BindLabel() => 
            this.OneWayBind(ViewModel, vm => vm.Label, view => view.Label.Text);

        private IDisposable BindNome() => 
            this.OneWayBind(ViewModel, vm => vm.Nome, view => view.Nome.Text);

        /// <summary>
        /// Razão social is bound twice: once for its text, and once for its visibility through a
        /// string-to-view-state converter.
        /// </summary>
        private IDisposable BindRazaoSocial() =>
            new CompositeDisposable {
                this.OneWayBind(ViewModel, vm => vm.RazaoSocial, view => view.RazaoSocial.Text),
                this.OneWayBind(ViewModel, vm => vm.RazaoSocial, view => view.RazaoSocial.Visibility,
                    ConversoresDeValor.StringParaViewState),
            };

        /// <summary>
        /// Ties the root's Click event to ApresentarSelecaoDeClientesCommand.
        /// </summary>
        private IDisposable BindClick() =>
            this.BindCommand(ViewModel, vm => vm.ApresentarSelecaoDeClientesCommand, view => view.Root, "Click");
    }
}
