/*
 * Binds a Material text input to a CampoEdicaoDataViewModel as a date field that the user fills
 * only through a DatePickerDialog. Tapping the read-only input opens the picker, and the picked
 * date goes to the view model's SelecionarCommand. The view model's Valor then flows back into the
 * text through its Converter and into the picker's current date. Bindings are rebuilt each time
 * ViewModel is set or Lifecycle.IsActivated changes, and they exist only while the lifecycle is
 * active.
 */
#nullable enable
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using App.Droid.Extensions;
using Core.Agenda.UI;
using Core.Infraestrutura.UI;
using Google.Android.Material.TextField;
using ReactiveUI;
using Activity = Android.App.Activity;

namespace App.Droid.Utils.UI
{
    public class CampoEdicaoDataView : IViewFor<CampoEdicaoDataViewModel>
    {
        public static int LayoutId => Resource.Layout.utils_layout_campo_edicao;

        private IDisposable? _dataBindings;

        private CampoEdicaoDataViewModel? _viewModel;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (CampoEdicaoDataViewModel?)value;
        }

        public CampoEdicaoDataViewModel? ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;

                AtualizarDataBinding();
            }
        }

        public Context Context => Root.Context;

        public DatePickerDialog DatePickerDialog { get; }

        public TextInputLayout Root { get; }

        public TextInputEditText Valor { get; }

        public CampoEdicaoDataView(TextInputLayout root)
        {
            Root = root;

            // Created before InicializarValorView, whose click handler shows this dialog. Root
            // must already be set, because Context reads it.
            DatePickerDialog = DatePickerDialogExtensions.Make(Context, AoSelecionar);

            Valor = InicializarValorView();

            // WhenAnyValue emits the current IsActivated on subscribe, so this also runs
            // AtualizarDataBinding once during construction.
            Lifecycle
                .WhenAnyValue(x => x.IsActivated)
                .Subscribe(_ => AtualizarDataBinding());
        }

        private void AtualizarDataBinding()
        {
            // Old bindings are always dropped first, so deactivating or replacing the view model
            // leaves no stale subscription.
            _dataBindings?.Dispose();

            if (!Lifecycle.IsActivated)
            {
                return;
            }

            _dataBindings = new System.Reactive.Disposables.CompositeDisposable
            {
                BindLabel(),
                BindValor(),
                BindDatePicker(),
            };
        }

        private IDisposable BindLabel()
        {
            return this.OneWayBind(ViewModel, vm => vm.Label, view => view.Root.Hint);
        }

        private IDisposable BindValor()
        {
            return this.OneWayBind(ViewModel, vm => vm.Valor, view => view.Valor.Text, ViewModel.Converter);
        }

        private IDisposable BindDatePicker()
        {
            return ViewModel
                .WhenAnyValue(vm => vm.Valor)
                .Select(nulavel => nulavel ?? DateTime.Today)
                .Subscribe(DatePickerDialog.UpdateDate);
        }

        private TextInputEditText InicializarValorView()
        {
            var ehEditavel = Root.FindViewById<TextInputEditText>(Resource.Id.utils_campo_edicao_layout_valor);

            ehEditavel.DesabilitarEdicaoPeloUsuario();

            ehEditavel.Click += (_, __) => ApresentarDatePickerDialog();

            ehEditavel.ExecutarCliqueAoFocar();

            return ehEditavel;
        }

        private void ApresentarDatePickerDialog()
        {
            // With no view model the comparison is null, not false, so the picker still opens.
            // Only an explicit Habilitado of false blocks it.
            if (ViewModel?.Habilitado == false)
            {
                return;
            }

            DatePickerDialog.Show();
        }

        private void AoSelecionar(DateTime data)
        {
            ViewModel?.SelecionarCommand.Execute(data);
        }
    }
}
