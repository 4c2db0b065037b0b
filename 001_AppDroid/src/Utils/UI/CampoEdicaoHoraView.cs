/*
 * Binds a Material text input to a CampoEdicaoHoraViewModel as a time field that is filled only
 * through a TimePickerDialog. Clicking the read-only input shows the picker, and a chosen TimeSpan
 * is sent to SelecionarCommand. Valor comes back as text through the view model's Converter and as
 * the picker's preset time. Bindings are disposed and recreated whenever ViewModel is assigned or
 * Lifecycle.IsActivated changes, and none are kept while inactive.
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
    public partial class CampoEdicaoHoraView : IViewFor<CampoEdicaoHoraViewModel>
    {
        public static int LayoutId => Resource.Layout.utils_layout_campo_edicao;

        private IDisposable? _dataBindings;

        private CampoEdicaoHoraViewModel? _viewModel;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (CampoEdicaoHoraViewModel?)value;
        }

        public CampoEdicaoHoraViewModel? ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;

                AtualizarDataBinding();
            }
        }

        public Context Context => Root.Context;

        public TimePickerDialog TimePickerDialog { get; }

        public TextInputLayout Root { get; }

        public TextInputEditText Valor { get; }

        public CampoEdicaoHoraView(TextInputLayout root)
        {
            Root = root;

            // Built before InicializarValorView, because the click handler attached there shows
            // it.
            TimePickerDialog = TimePickerDialogExtensions.Make(Context, AoSelecionar);

            Valor = InicializarValorView();

            // The subscription fires immediately with the current value, so bindings are attempted
            // once from the constructor.
            Lifecycle
                .WhenAnyValue(x => x.IsActivated)
                .Subscribe(_ => AtualizarDataBinding());
        }

        private void AtualizarDataBinding()
        {
            // Disposing first keeps at most one set of bindings alive. For example, setting a
            // second view model unbinds the first before binding the new one.
            _dataBindings?.Dispose();

            if (!Lifecycle.IsActivated)
            {
                return;
            }

            _dataBindings = new System.Reactive.Disposables.CompositeDisposable
            {
                BindLabel(),
                BindValor(),
                BindTimePicker(),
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

        private IDisposable BindTimePicker()
        {
            // An empty value opens the picker at 00:00, the same default as TimePickerDialogExtensions.Make.
            return ViewModel
                .WhenAnyValue(vm => vm.Valor)
                .Select(nulavel => nulavel ?? DateTime.Today.TimeOfDay)
                .Subscribe(TimePickerDialog.UpdateTime);
        }

        private TextInputEditText InicializarValorView()
        {
            var ehEditavel = Root.FindViewById<TextInputEditText>(Resource.Id.utils_campo_edicao_layout_valor);

            ehEditavel.DesabilitarEdicaoPeloUsuario();

            ehEditavel.Click += (_, __) => ApresentarTimePickerDialog();

            ehEditavel.ExecutarCliqueAoFocar();

            return ehEditavel;
        }

        private void ApresentarTimePickerDialog()
        {
            // Opens on every click; this field does not consult Habilitado.
            TimePickerDialog.Show();
        }

        private void AoSelecionar(TimeSpan hora)
        {
            // The field text is set by the Valor binding, not here, so it shows the pick only
            // after the view model updates Valor.
            ViewModel?.SelecionarCommand.Execute(hora);
        }
    }
}
