/*
 * Android screen that shows one agenda entry, either an event or an attendance, chosen by the
 * extras of the Intent that opened it. OnCreate first registers the activity-result callbacks. It
 * then builds the Android view model from those extras, inflates the view binding, attaches it to
 * the view model and links its lifecycle to this activity's. OnResume and OnPause activate and
 * deactivate that shared lifecycle. Each activation makes this activity the target of four
 * navigation services, and each deactivation releases them. Results from the screens it opens are
 * passed back to the core view model.
 */
#region using

using System;
using System.Reactive.Disposables;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.LocalBroadcastManager.Content;
using App.Droid.Agenda.Notificacoes;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Core.Agenda.UI;
using Core.Infraestrutura;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using Xamarin.Essentials;

#endregion

namespace App.Droid.Agenda;

[Activity(Label = "Detalhe Agenda")]
public class DetalheAgenda : AppCompatActivity, IViewFor<DetalheAgendaAndroidViewModel>, ICanActivate
{
	/// <summary>
	/// Intent extra key for the kind of detail: the value 2 selects attendance detail, and any
	/// other value, including the default 1 when the extra is absent, selects event detail.
	/// </summary>
	public static string ChaveParametroModel => "Model";
	/// <summary>
	/// Intent extra key for the id of the entry to show; it reads as 0 when the extra is absent.
	/// </summary>
	public static string ChaveParametroModelId => "ModelId";

	#region Properties

	public DetalheAgendaAndroidViewModel ViewModel { get; set; }

	public DetalheAgendaView ViewBinding { get; set; }
	/// <summary>
	/// Activated in OnResume and deactivated in OnPause; the view binding's lifecycle is bound to
	/// it as a child, so the view's data bindings follow the activity's state.
	/// </summary>
	public LifecycleViewModel LifecycleViewModel { get; } = new();
	object? IViewFor.ViewModel
	{
		get => ViewModel;
		// A value of any other type makes the cast throw InvalidCastException.
		set => ViewModel = (DetalheAgendaAndroidViewModel)value!;
	}

	public IObservable<System.Reactive.Unit> Activated => LifecycleViewModel.Activated;
	public IObservable<System.Reactive.Unit> Deactivated => LifecycleViewModel.Deactivated; 	

	#endregion

	#region Methods
	#region OnCreate

	protected override void OnCreate(Bundle? savedInstanceState)
	{
		base.OnCreate(savedInstanceState);

		// Registration happens at the start of OnCreate because AndroidX accepts result callbacks
		// only before the activity is started.
		RegistrarCallbacksActivityResultLauncher();

		// ViewModelFactory is the constructor passed to ObterViewModel; it reads the navigation
		// parameters from the launching Intent.
		ViewModel = this.ObterViewModel(ViewModelFactory);
			
		ViewBinding = DetalheAgendaView.Inflate(LayoutInflater, null, false);
		ViewBinding.Lifecycle.BindParent(LifecycleViewModel);	
		// The binding's ViewModel setter hands each sub-view its part and rebuilds the bindings,
		// so it must run after Inflate and before the content is shown.
		ViewBinding.ViewModel = ViewModel.ViewModelCore;		
		SetContentView(ViewBinding.Root);

		InicializarViewsDasViewModels();

		ViewBinding.TopAppBar.RegistrarEventoBotaoVoltar(this);			

		// Subscribed once here rather than inside WhenActivated, so this subscription is not
		// disposed on deactivation.
		ViewBinding.Fab.Events().Click.Subscribe(_ => ViewModel.Editar());

		// Each Bind call registers one of this activity's navigation methods with a service and
		// returns a disposable that marks the service inactive again; the disposables run on
		// deactivation.
		this.WhenActivated(disposables =>
		{
			BindNavegarParaEdicaoEvento().DisposeWith(disposables);
			BindNavegarParaEdicaoAtendimento().DisposeWith(disposables);
			BindNavegarParaResultadoAtendimento().DisposeWith(disposables);
			BindNavegarParaDetalheCliente().DisposeWith(disposables);
			BindItemRealizado().DisposeWith(disposables);
		});
	}

	#endregion

	#region ActivityResultLauncher

	/// <summary>
	/// The three launchers are set once in RegistrarCallbacksActivityResultLauncher, and each one
	/// routes results to its own callback below.
	/// </summary>
	private AndroidX.Activity.Result.ActivityResultLauncher? _activityResultLauncherDetalheCliente;
	/// <summary>
	/// Used by both event editing and attendance editing, so both navigations end in
	/// OnActivityResultEdicaoAtendimento.
	/// </summary>
	private AndroidX.Activity.Result.ActivityResultLauncher? _activityResultLauncherEdicaoAtendimento;
	private AndroidX.Activity.Result.ActivityResultLauncher? _activityResultLauncherEdicaoResultadoAtendimento;

	private void RegistrarCallbacksActivityResultLauncher()
	{
		_activityResultLauncherDetalheCliente = this.RegistrarCallbackActivityResultLauncher(OnActivityResultDetalheCliente);
		_activityResultLauncherEdicaoAtendimento = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoAtendimento);
		_activityResultLauncherEdicaoResultadoAtendimento = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoResultadoAtendimento);
	}

	#endregion

	#region Bindings

	/// <summary>
	/// When the core reports an item as done, the notification stored in preferences for that event
	/// id is removed.
	/// </summary>
	private IDisposable BindItemRealizado()
		=> ViewModel.ViewModelCore.ItemRealizado.Subscribe(eventoId =>
		{
			var alarme = AlarmeDeEventosService.Make(this, false);
			alarme.ExcluirNotificacaoDasPreferencias(eventoId);
		});

	#endregion

	#region Preparacao

	private void InicializarViewsDasViewModels()
	{
		// The dialog views are created only so they bind to their view models; the instances
		// themselves are not kept.
		_ = new CarregandoDialogView(this, ViewModel.CarregandoDialogViewModel);
		_ = new SucessoDialogView(this, ViewModel.SucessoDialogViewModel);
	}

	private IDisposable BindNavegarParaEdicaoEvento()
	{
		ViewModel.NavegarParaEdicaoEvento.NotificarActivityAtiva(NavegarParaEdicaoEvento);
		// The returned disposable undoes the registration, so the pairing with DisposeWith in
		// OnCreate keeps registration and release balanced.
		return Disposable.Create(() => ViewModel.NavegarParaEdicaoEvento.NotificarActivityInativa());
	}

	private IDisposable BindNavegarParaEdicaoAtendimento()
	{
		ViewModel.NavegarParaEdicaoAtendimento.NotificarActivityAtiva(NavegarParaEdicaoAtendimento);
		return Disposable.Create(() => ViewModel.NavegarParaEdicaoAtendimento.NotificarActivityInativa());
	}

	private IDisposable BindNavegarParaResultadoAtendimento()
	{
		ViewModel.NavegarParaEdicaoResultadoAtendimento.NotificarActivityAtiva(NavegarParaResultadoAtendimento);
		return Disposable.Create(() => ViewModel.NavegarParaEdicaoResultadoAtendimento.NotificarActivityInativa());
	}

	public IDisposable BindNavegarParaDetalheCliente()
	{
		ViewModel.NavegarParaDetalheCliente.NotificarActivityAtiva(NavegarParaDetalheCliente);
		return Disposable.Create(() => ViewModel.NavegarParaDetalheCliente.NotificarActivityInativa());
	}

	#endregion	

	#region Overrides

	/// <summary>
	/// The dialog view is attached before activation, so it is in place when the bindings come
	/// alive; OnPause clears it before deactivating.
	/// </summary>
	protected override void OnResume()
	{
		base.OnResume();
		ViewModel.ViewModelCore.DialogView = new DialogView(this);
		LifecycleViewModel.Activate();
	}

	protected override void OnPause()
	{
		base.OnPause();
		ViewModel.ViewModelCore.DialogView = null;
		LifecycleViewModel.Deactivate();
	}

	public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
	{
		// Forwards the result to Xamarin.Essentials so permission requests made through it can
		// complete.
		Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
	}

	#endregion

	#region ViewModelFactory

	private DetalheAgendaAndroidViewModel ViewModelFactory() => new(ObterDetalheAgendaParametros(Intent));

	/// <summary>
	/// Example: extras Model=2 and ModelId=15 give CriarParaDetalheDoAtendimento(15); with no
	/// extras at all, Model reads 1 and ModelId 0, giving CriarParaDetalheDoEvento(0).
	/// </summary>
	private static DetalheAgendaParametros ObterDetalheAgendaParametros(Intent intent)
	{
		var modelEnumValor = intent.GetIntExtra(ChaveParametroModel, 1);
		var modelId = intent.GetIntExtra(ChaveParametroModelId, 0);
			
		var parametros = modelEnumValor == 2 ? DetalheAgendaParametros.CriarParaDetalheDoAtendimento(modelId) : DetalheAgendaParametros.CriarParaDetalheDoEvento(modelId);
		return parametros;
	}

	#endregion

	#region Navegacao

	/// <summary>
	/// The null-forgiving operator relies on the launchers being set in OnCreate before any
	/// navigation binding is active.
	/// </summary>
	private void NavegarParaEdicaoEvento(EdicaoEventoParametros parametros) => EdicaoEvento.Apresentar(this, parametros, _activityResultLauncherEdicaoAtendimento!.Launch);

	private void NavegarParaEdicaoAtendimento(Core.Clientes.Atendimentos.UI.EdicaoAtendimentoParametros parametros) => Clientes.Atendimentos.EdicaoAtendimento.Apresentar(this, parametros, _activityResultLauncherEdicaoAtendimento!.Launch);

	private void NavegarParaResultadoAtendimento(EdicaoResultadoAtendimentoParametros parametros) => EdicaoResultadoAtendimento.Apresentar(this, parametros, _activityResultLauncherEdicaoResultadoAtendimento!.Launch);

	private void NavegarParaDetalheCliente(int clienteId)
	{
		var intent = new Intent(this, typeof(Clientes.DetalheCliente));
		// The client id travels under the "ClienteID" extra.
		intent.PutExtra("ClienteID", clienteId);
		_activityResultLauncherDetalheCliente!.Launch(intent);
	}

	/// <summary>
	/// The result code and the returned Intent are ignored; the core is notified whatever the
	/// outcome, unless ViewModel is null.
	/// </summary>
	private void OnActivityResultDetalheCliente(Intent? intent, Result result)
		=> ViewModel?.ViewModelCore.NotificarRetornoDoDetalheCliente();

	private void OnActivityResultEdicaoAtendimento(Intent? intent, Result result)
	{
		if (ViewModel is null)
			return;
		// The callback is synchronous, so the task is handed to TentarExecutar instead of being
		// awaited.
		TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.AoFinalizarEdicaoAsync());
	}

	/// <summary>
	/// Like the other callbacks, this ignores the result code and the returned data.
	/// </summary>
	private void OnActivityResultEdicaoResultadoAtendimento(Intent? intent, Result result) 
		=> ViewModel?.ViewModelCore.NotificarQueResultadoAtendimentoFoiRegistrado();

	#endregion
	#endregion
}
