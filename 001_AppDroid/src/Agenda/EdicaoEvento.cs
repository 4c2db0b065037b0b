/*
 * Hosts the event-editing screen. OnCreate gets an EdicaoEventoAndroidViewModel built from the
 * EventoId extra, inflates EdicaoEventoView, gives it the core view model and chains its lifecycle
 * under the activity's LifecycleViewModel. OnResume and OnPause drive that lifecycle and attach or
 * detach the client-selection navigation callback. The chosen client returns through an
 * activity-result launcher and goes to SelecionarClienteCommand. Saving runs SalvarCommand and
 * then schedules alarms for the event, and a true Voltar finishes the activity.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.Serialization;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Activity.Result;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using App.Droid.Clientes;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI.Navegacao;
using Core.Agenda.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.UI.Navegacao;
using Google.Android.Material.BottomNavigation;
using ReactiveUI;
using Content = Android.Content;
using Uri = Android.Net.Uri;
using Xamarin.Essentials;
using App.Droid.Agenda.Notificacoes;

namespace App.Droid.Agenda
{
    [Activity(Label = "Edição de Evento")]
    public class EdicaoEvento : AppCompatActivity, IViewFor<EdicaoEventoAndroidViewModel>, ICanActivate
    {
        /// <summary>
        /// Set in OnCreate and used by NavegarParaListagemClientes. While it is still null, the
        /// null-conditional call skips the launch.
        /// </summary>
        private ActivityResultLauncher? _activityResultLauncherListagemClientes;
        
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (EdicaoEventoAndroidViewModel)value;
        }
        
        public EdicaoEventoAndroidViewModel ViewModel { get; set; } = null!;
        public EdicaoEventoView ViewBinding { get; set; } = null!;
        /// <summary>
        /// Activation state at activity level. Activated and Deactivated expose it to ReactiveUI's
        /// WhenActivated, and the view's own lifecycle is bound beneath it.
        /// </summary>
        public LifecycleViewModel LifecycleViewModel { get; } = new();

        public IObservable<System.Reactive.Unit> Activated => LifecycleViewModel.Activated;
        public IObservable<System.Reactive.Unit> Deactivated => LifecycleViewModel.Deactivated;

        /// <summary>
        /// Opens this screen through the caller's launcher and passes only the event id, under the
        /// EventoId key that ViewModelFactory reads back.
        /// </summary>
        public static void Apresentar(AppCompatActivity activity, EdicaoEventoParametros parametros, Action<Content.Intent> launcher)
        {
            var intent = new Content.Intent(activity, typeof(EdicaoEvento));
            intent.PutExtra("EventoId", parametros.EventoId);
            launcher(intent);
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Runs first in OnCreate, before the activity starts, because AndroidX only accepts
            // activity-result registrations at that point.
            RegistrarCallbacksActivityResultLauncher();
            
            // ViewModelFactory supplies the instance from the launching intent's EventoId.
            ViewModel =
                ViewModelProviderFactoryGetViewModel.ObterViewModel(this, ViewModelFactory);
            ViewBinding = EdicaoEventoView.Inflate(LayoutInflater, null, false);

            // Binding the view's lifecycle to the activity's makes the view's data bindings follow
            // OnResume and OnPause.
            ViewBinding.Lifecycle.BindParent(LifecycleViewModel);
            ViewBinding.ViewModel = ViewModel.ViewModelCore;

            SetContentView(ViewBinding.Root);

            InitTopActionBar();

            this.WhenActivated(disposable =>
            {
                BindFinalizarActivity().DisposeWith(disposable);
            });
        }

        private void RegistrarCallbacksActivityResultLauncher()
        {
            _activityResultLauncherListagemClientes =
                ActivityResultLauncherExtensions.RegistrarCallbackActivityResultLauncher(this,
                    OnActivityResultListagemClientes);
        }

        private IDisposable BindFinalizarActivity()
        {
            // WhenAnyValue emits the current value when it subscribes. The subscription is
            // re-created on every activation, so if Voltar is already true when the screen
            // resumes, the activity finishes at once.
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

            // The handler awaits the save before scheduling alarms, so scheduling reads
            // ViewModelCore.Id only after SalvarCommand has finished. Other menu items are
            // ignored.
            ViewBinding.TopAppBar.Toolbar.MenuItemClick += async (_, args) =>
            {
                if (args.Item.ItemId == Resource.Id.salvar)
                {
                    await ViewModel.ViewModelCore.SalvarCommand.Execute();
                    AlarmeDeEventosService.Make(this, false).AgendarNotificacoes(ViewModel.ViewModelCore.Id);
                }
            };
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Registers NavegarParaListagemClientes as the target of navigation requests that the
            // core model sends through the shared service. OnPause withdraws it.
            ViewModel.NavegacaoSelecaoDeClientes.NotificarActivityAtiva(NavegarParaListagemClientes);
            LifecycleViewModel.Activate();
        }

        protected override void OnPause()
        {
            base.OnPause();

            ViewModel.NavegacaoSelecaoDeClientes.NotificarActivityInativa();
            LifecycleViewModel.Deactivate();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            // Forwarded to Xamarin.Essentials so that permission requests it started can complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private EdicaoEventoAndroidViewModel ViewModelFactory()
        {
            // A missing intent, missing extras or missing key all give 0.
            int eventoId = Intent?.Extras?.GetInt("EventoId", 0) ?? 0;
            return new EdicaoEventoAndroidViewModel(new EdicaoEventoParametros(eventoId));
        }

        private void OnActivityResultListagemClientes(Content.Intent? intent, Result result)
        {
            // A null intent leaves the event unchanged. A missing RegistroSelecionado extra sends
            // 0 to the command, and the result code is not checked.
            if (intent is not null)
            {
                var registroSelecionado = intent.GetIntExtra("RegistroSelecionado", 0);
                ViewModel.ViewModelCore.SelecionarClienteCommand.Execute(registroSelecionado);
            }
        }

        private void NavegarParaListagemClientes(System.Reactive.Unit obj)
        {
            // The reply arrives in OnActivityResultListagemClientes through the launcher
            // registered in OnCreate.
            Content.Intent intent = new(this, typeof(ListagemClientes));
            intent.PutExtra("SelecionarRegistro", true);
            intent.PutExtra("SelecionarRegistroFiltroAtividades", true);
            _activityResultLauncherListagemClientes?.Launch(intent);
        }


    }

    public sealed class EdicaoEventoAndroidViewModel : AndroidX.Lifecycle.ViewModel
    {
        /// <summary>
        /// The same instance is passed to EdicaoEventoViewModel in the constructor. This links the
        /// core model's navigation requests to the callback the activity registers in OnResume.
        /// </summary>
        public NavegacaoParaActivityService<System.Reactive.Unit> NavegacaoSelecaoDeClientes { get; } =
            new NavegacaoParaActivityService<System.Reactive.Unit>();

        public EdicaoEventoAndroidViewModel(EdicaoEventoParametros parametros)
        {
            ViewModelCore = new EdicaoEventoViewModel(parametros, NavegacaoSelecaoDeClientes);
        }

        public EdicaoEventoViewModel ViewModelCore { get; }

        /// <summary>
        /// The core model writes its state into a SerializationInfo, which is then copied into the
        /// bundle.
        /// </summary>
        public void OnSaveInstanceState(Bundle outState)
        {
            SerializationInfo serializationInfo = SerializationInfoExtensions.Make();
            ViewModelCore.Preservar(serializationInfo);
            outState.PreservarSerializationInfo(serializationInfo);
        }

        /// <summary>
        /// Only the keys listed in ChavesDeRestauracao are read from the bundle before the core
        /// model restores itself from them.
        /// </summary>
        public void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            SerializationInfo serializationInfo = SerializationInfoExtensions.Make();
            savedInstanceState.RestaurarSerializationInfo(serializationInfo, ViewModelCore.ChavesDeRestauracao);
            ViewModelCore.Restaurar(serializationInfo);
        }
    }
}
