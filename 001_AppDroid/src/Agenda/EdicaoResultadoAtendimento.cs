/*
 * Hosts the screen for editing an atendimento result. Apresentar builds the launch intent, and
 * OnCreate obtains the Android view model and closes early when the navigation arguments identify
 * nothing. Otherwise OnCreate inflates the binding and wires the toolbar, where Salvar is bound to
 * menu clicks and the navigation icon cancels. The screen closes with Result.Ok once the core view
 * model's Voltar turns true. OnResume and OnPause drive LifecycleViewModel, whose Activated and
 * Deactivated streams serve ICanActivate, so WhenActivated subscriptions live only from resume to
 * pause.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using Core.Agenda.UI;
using Core.Infraestrutura.Utils;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace App.Droid.Agenda
{
    [Activity(Label = "Edição de Resultado do Atendimento")]
    public class EdicaoResultadoAtendimento : AppCompatActivity, IViewFor<EdicaoResultadoAtendimentoAndroidViewModel>, ICanActivate
    {
        /// <summary>
        /// Explicit non-generic view model used by ReactiveUI; the setter's cast throws
        /// InvalidCastException for any other view model type.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (EdicaoResultadoAtendimentoAndroidViewModel)value;
        }

        public EdicaoResultadoAtendimentoAndroidViewModel ViewModel { get; set; }
        public EdicaoResultadoAtendimentoView ViewBinding { get; set; }
        public LifecycleViewModel LifecycleViewModel { get; } = new LifecycleViewModel();

        public IObservable<Unit> Activated => LifecycleViewModel.Activated;
        public IObservable<Unit> Deactivated => LifecycleViewModel.Deactivated;

        /// <summary>
        /// The caller's type name is stored under the key "Activity" so OnCreate can report where
        /// the screen was opened from if it has to bail out. The launcher receives the finished
        /// intent, so the caller decides how it is started.
        /// </summary>
        public static void Apresentar(Activity activity, EdicaoResultadoAtendimentoParametros parametros, Action<Intent> launcher)
        {
            Intent intent = new Intent(activity, typeof(EdicaoResultadoAtendimento));
            intent.PutExtra(nameof(Activity), activity.GetType().ToString());
            parametros.AtribuirAoIntentBundle(intent);
            launcher(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // ViewModelFactory is handed over as the way to build the view model from the
            // launching intent.
            ViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel(this, ViewModelFactory);

            // Nothing to edit when all three ids are 0 and there is no ItemProgramado. The error
            // is logged with the cancellation-flow flag and the caller name, and the activity
            // finishes with Ok before any view is inflated; the return keeps the binding code
            // below from running.
            if (ViewModel.ViewModelCore.ArgumentosDaNavegacao.AtendimentoId == 0 &&
                ViewModel.ViewModelCore.ArgumentosDaNavegacao.PedidoId == 0 &&
                ViewModel.ViewModelCore.ArgumentosDaNavegacao.EventoId == 0 &&
                ViewModel.ViewModelCore.ArgumentosDaNavegacao.ItemProgramado == null)
            {
                var exception = new Exception("PedidoId e AtendimentoId e EventoId 0 ao abrir resultado de atendimento");
                var extraInfo = new Dictionary<string, string>();
                extraInfo.Add("EhFluxoDeRegistrarMotivoDoCancelamento", ViewModel.ViewModelCore.ArgumentosDaNavegacao.EhFluxoDeRegistrarMotivoDoCancelamento.ToString());
                // GetStringExtra yields null when the activity was not opened through Apresentar.
                extraInfo.Add("Activity", Intent?.GetStringExtra(nameof(Activity)));
                DevLogGateway.LogarErro(exception, extraInfo);
                SetResult(Result.Ok);
                Finish();
                return;
            }

            ViewBinding = EdicaoResultadoAtendimentoView.Inflate(LayoutInflater, null, false);
            // Ties the binding's lifecycle to this activity's LifecycleViewModel, so its
            // activation follows this screen's resume and pause.
            ViewBinding.Lifecycle.BindParent(LifecycleViewModel);
            ViewBinding.ViewModel = ViewModel.ViewModelCore;
            SetContentView(ViewBinding.Root);
            // Must come after ViewBinding is assigned, because it reads the toolbar from it.
            InitTopActionBar();

            // The subscription is recreated on each activation and disposed on deactivation.
            this.WhenActivated(disposable =>
            {
                BindFinalizarActivity()
                    .DisposeWith(disposable);
            });
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            ViewModel.OnSaveInstanceState(outState);

            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            ViewModel.OnRestoreInstanceState(savedInstanceState);

            base.OnRestoreInstanceState(savedInstanceState);
        }

        private void InitTopActionBar()
        {
            // The up/navigation icon leaves with Canceled, in contrast to the Ok used when saving
            // finishes or when the arguments are empty.
            ViewBinding.TopAppBar.Toolbar.NavigationClick += delegate { SetResult(Result.Canceled); Finish(); };
            var itemSalvar = ViewBinding.TopAppBar.Toolbar.Menu.FindItem(Resource.Id.itemSalvar);
            // The menu may lack itemSalvar, hence the null check; its title comes from the view
            // model's SalvarTexto.
            itemSalvar?.SetTitle(ViewModel.ViewModelCore.SalvarTexto);

            // Bound to the toolbar's MenuItemClick event, so a click on any menu item runs Salvar.
            this.BindCommand(
                    ViewModel,
                    vm => vm.ViewModelCore.Salvar,
                    view => view.ViewBinding.TopAppBar.Toolbar,
                    "MenuItemClick");
        }

        private IDisposable BindFinalizarActivity()
        {
            // WhenAnyValue emits the current value on subscribe, so if Voltar is already true when
            // the screen activates it finishes immediately; false values are filtered out.
            return ViewModel.ViewModelCore
                .WhenAnyValue(vm => vm.Voltar)
                .Where(sair => sair)
                .Subscribe(_ =>
                {
                    SetResult(Result.Ok);
                    Finish();
                });
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Activating here fires Activated, which starts the WhenActivated bindings; the
            // matching Deactivate in OnPause disposes them.
            LifecycleViewModel.Activate();
        }

        protected override void OnPause()
        {
            base.OnPause();
            LifecycleViewModel.Deactivate();
        }

        public override void OnRequestPermissionsResult(
            int requestCode,
            string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwards permission results to Xamarin.Essentials so permission requests it started
            // can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Rebuilds the screen parameters from the launching intent's extras, the counterpart of
        /// AtribuirAoIntentBundle in Apresentar.
        /// </summary>
        private EdicaoResultadoAtendimentoAndroidViewModel ViewModelFactory()
        {
            var parametros = Intent.Make();
            return new EdicaoResultadoAtendimentoAndroidViewModel(parametros);
        }
    }
}
