/*
 * Hosts the screen that edits an atendimento. Apresentar puts the atendimento and client ids into
 * an Intent. OnCreate reads them back through ViewModelFactory to obtain an
 * EdicaoAtendimentoAndroidViewModel, which wraps the core EdicaoAtendimentoViewModel. The inflated
 * EdicaoAtendimentoView gets that core view model, and its lifecycle is parented to the activity's
 * LifecycleViewModel. OnResume activates that lifecycle and OnPause deactivates it. While active,
 * a true Voltar on the core view model finishes the activity, and the save menu item runs
 * SalvarCommand. Instance state is saved and restored through the Android view model into the
 * Bundle.
 */
using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using App.Droid.Utils;
using Core.Agenda.UI;
using Core.Clientes.Atendimentos.UI;
using Core.Infraestrutura;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using App.Droid.Utils.Lifecycle;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Xamarin.Essentials;

namespace App.Droid.Clientes.Atendimentos
{
    [Activity(Label = "Edição de Atendimento")]
    public sealed class EdicaoAtendimento : AppCompatActivity, IViewFor<EdicaoAtendimentoAndroidViewModel>, ICanActivate
    {
        /// <summary>
        /// Source of the Activated and Deactivated signals for ICanActivate; OnResume and OnPause
        /// drive it, and the view binding's lifecycle is bound to it as its parent.
        /// </summary>
        public LifecycleViewModel LifecycleViewModel { get; } = new LifecycleViewModel();

        public EdicaoAtendimentoAndroidViewModel ViewModel { get; set; }
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (EdicaoAtendimentoAndroidViewModel)value;
        }

        public EdicaoAtendimentoView ViewBinding { get; set; }

        /// <summary>
        /// ReactiveUI's WhenActivated in OnCreate listens to these two streams, so its
        /// subscriptions live from OnResume until OnPause.
        /// </summary>
        public IObservable<Unit> Activated => LifecycleViewModel.Activated;
        public IObservable<Unit> Deactivated => LifecycleViewModel.Deactivated;

        /// <summary>
        /// The extra keys written here must match the keys ViewModelFactory reads. The caller's
        /// launcher decides how the Intent is started.
        /// </summary>
        public static void Apresentar(AppCompatActivity activity, EdicaoAtendimentoParametros parametros, Action<Intent> launcher)
        {
            var intent = new Intent(activity, typeof(EdicaoAtendimento));

            intent.PutExtra("AtendimentoId", parametros.AtendimentoId);
            intent.PutExtra("ClienteId", parametros.ClienteId);

            launcher(intent);
        }

        private EdicaoAtendimentoAndroidViewModel ViewModelFactory()
        {
            // A missing Intent, missing extras or an absent key each yield 0. For example,
            // launching without Apresentar gives parameters (0, 0).
            var atendimentoId = Intent?.Extras?.GetInt("AtendimentoId", 0) ?? 0;
            var clienteId = Intent?.Extras?.GetInt("ClienteId", 0) ?? 0;

            var parametros = new EdicaoAtendimentoParametros(atendimentoId, clienteId);

            return new EdicaoAtendimentoAndroidViewModel(parametros);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The factory method is passed as a delegate, and ObterViewModel decides when to call
            // it.
            ViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel(this, ViewModelFactory);
            ViewBinding = EdicaoAtendimentoView.Inflate(LayoutInflater);
            // Parenting the binding's lifecycle makes its fields follow the activity's resume and
            // pause.
            ViewBinding.Lifecycle.BindParent(LifecycleViewModel);
            ViewBinding.ViewModel = ViewModel.ViewModelCore;
            SetContentView(ViewBinding.Root);

            InitTopActionBar();

            // The block's subscriptions are disposed on deactivation, so Voltar is observed only
            // while the activity is resumed.
            this.WhenActivated(disposable =>
            {
                BindFinalizarActivity().DisposeWith(disposable);
            });
        }

        private IDisposable BindFinalizarActivity()
        {
            // WhenAnyValue emits the current value and then each change. The filter lets only true
            // through, so a false Voltar never closes the screen.
            return ViewModel.ViewModelCore.WhenAnyValue(vm => vm.Voltar)
                .Where(sair => sair)
                .Subscribe(_ => Finish());
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            if (outState is not null)
            {
                ViewModel.OnSaveInstanceState(outState);
            }

            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            if (savedInstanceState is not null)
            {
                ViewModel.OnRestoreInstanceState(savedInstanceState);
            }

            base.OnRestoreInstanceState(savedInstanceState);
        }

        private void InitTopActionBar()
        {
            ViewBinding.TopAppBar.RegistrarEventoBotaoVoltar(this);
            // Only the menu_salvar item is handled; clicks on other menu items do nothing.
            ViewBinding.TopAppBar.Toolbar.MenuItemClick += (_, args) =>
            {
                if (args.Item.ItemId == Resource.Id.menu_salvar)
                {
                    ViewModel.ViewModelCore.SalvarCommand.Execute();
                }
            };
        }

        protected override void OnResume()
        {
            base.OnResume();
            LifecycleViewModel.Activate();
        }

        protected override void OnPause()
        {
            base.OnPause();
            LifecycleViewModel.Deactivate();
        }

        /// <summary>
        /// Forwards permission results to Xamarin.Essentials' Platform so that its pending
        /// permission requests can complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    /// <summary>
    /// Android-side holder for the core view model, with Bundle-based state save and restore around
    /// it.
    /// </summary>
    public class EdicaoAtendimentoAndroidViewModel : ViewModel
    {
        public EdicaoAtendimentoViewModel ViewModelCore { get; }

        public EdicaoAtendimentoAndroidViewModel(EdicaoAtendimentoParametros parametros)
        {
            ViewModelCore = new EdicaoAtendimentoViewModel(parametros);
        }

        /// <summary>
        /// The core view model writes its state into a fresh SerializationInfo, which is then
        /// copied into the Bundle.
        /// </summary>
        public void OnSaveInstanceState(Bundle outState)
        {
            var serializationInfo = SerializationInfoExtensions.Make();

            ViewModelCore.Preservar(serializationInfo);

            outState.PreservarSerializationInfo(serializationInfo);
        }

        public void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            var serializationInfo = SerializationInfoExtensions.Make();

            // Only the keys named by ChavesDeRestauracao are read back from the Bundle before the
            // core view model restores itself.
            savedInstanceState.RestaurarSerializationInfo(serializationInfo, ViewModelCore.ChavesDeRestauracao);

            ViewModelCore.Restaurar(serializationInfo);
        }
    }
}
