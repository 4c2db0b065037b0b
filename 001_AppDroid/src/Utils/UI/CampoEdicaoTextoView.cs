/*
 * Binds a Material text input to a CampoEdicaoTextoViewModel. The label becomes the input's hint
 * in one direction only. The typed text is bound both ways to Valor, so edits reach the view model
 * and its changes reach the screen. As in the date and time fields, bindings are dropped and
 * rebuilt when ViewModel is set or Lifecycle.IsActivated changes, and they exist only while
 * active.
 */
#nullable enable
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Core.Agenda.UI;
using Core.Infraestrutura.UI;
using Google.Android.Material.TextField;
using ReactiveUI;
using Activity = Android.App.Activity;

namespace App.Droid.Utils.UI
{
    public class CampoEdicaoTextoView : IViewFor<CampoEdicaoTextoViewModel>
    {
        public static int LayoutId => Resource.Layout.utils_layout_campo_edicao;

        private IDisposable? _dataBindings;

        private CampoEdicaoTextoViewModel? _viewModel;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (CampoEdicaoTextoViewModel?)value;
        }

        public CampoEdicaoTextoViewModel? ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;

                AtualizarDataBinding();
            }
        }

        public Context Context => Root.Context;

        public TextInputLayout Root { get; }

        public TextInputEditText Valor { get; }

        public CampoEdicaoTextoView(TextInputLayout root)
        {
            Root = root;

            // No click or edit restrictions are installed here, so the user types into this input
            // directly.
            Valor = Root.FindViewById<TextInputEditText>(Resource.Id.utils_campo_edicao_layout_valor);

            Lifecycle
                .WhenAnyValue(x => x.IsActivated)
                .Subscribe(_ => AtualizarDataBinding());
        }

        private void AtualizarDataBinding()
        {
            // Always disposes first, so toggling activation never stacks bindings.
            _dataBindings?.Dispose();

            if (!Lifecycle.IsActivated)
            {
                return;
            }

            _dataBindings = new System.Reactive.Disposables.CompositeDisposable
            {
                BindLabel(),
                BindValor(),
            };
        }

        private IDisposable BindLabel()
        {
            return this.OneWayBind(ViewModel, vm => vm.Label, view => view.Root.Hint);
        }

        private IDisposable BindValor()
        {
            // Two-way, so text typed into the input is written back to the view model's Valor
            // property.
            return this.Bind(ViewModel, vm => vm.Valor, view => view.Valor.Text);
        }
    }
}
