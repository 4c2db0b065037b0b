/*
 * Shows the agenda list screen. It builds its view model from parameters packed into the launching
 * intent, binds the list adapter, tab layout and floating button to that model, and sends the
 * model's navigation requests to other activities through activity-result launchers. Apresentar
 * turns ListagemAgendaParametros into a Bundle through SerializationInfo, and OnCreate turns it
 * back with RestaurarParametros before the view model is created. The navigation services in the
 * view model are told the activity is active only between OnResume and OnPause. Each result
 * callback reports the return to the core view model so the list can refresh.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Core.Agenda.UI;
using Google.Android.Material.Tabs;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using TabLayout = Google.Android.Material.Tabs.TabLayout;
using System.Reactive.Subjects;
using Core.Infraestrutura.UI.Navegacao;
using Google.Android.Material.FloatingActionButton;
using Core.Infraestrutura.UI;
using Android.Views.InputMethods;
using Core.Agenda;
using Android.App;
using Core.Infraestrutura;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;
using IMenu = Android.Views.IMenu;
using IMenuItem = Android.Views.IMenuItem;
using App.Droid.Menu;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils.UI.Navegacao;
using AndroidX.Activity.Result;

namespace App.Droid.Agenda
{
  /// <summary>
  /// Agenda list screen. It implements IViewFor and ICanActivate so that ReactiveUI's WhenActivated blocks run while
  /// the screen is resumed and are disposed when it pauses, using the Activated and Deactivated
  /// streams below.
  /// </summary>
  [Activity(Label = "Agenda")]
  public class ListagemAgenda : DrawerActivity, IViewFor<ListagemAgendaAndroidViewModel>, ICanActivate
  {
    #region Agendas

    /// <summary>
    /// Emits on every OnResume and backs Activated, which makes the WhenActivated blocks subscribe.
    /// </summary>
    private readonly Subject<Unit> _activated = new Subject<Unit>();

    /// <summary>
    /// Emits on every OnPause and backs Deactivated, which disposes everything registered inside
    /// the WhenActivated blocks.
    /// </summary>
    private readonly Subject<Unit> _deactivated = new Subject<Unit>();

    /// <summary>
    /// Each launcher is registered in OnCreate, and its result goes to the matching
    /// OnActivityResult method.
    /// </summary>
    private ActivityResultLauncher _activityResultLauncherDetalheAgenda;

    private ActivityResultLauncher _activityResultLauncherEdicaoEvento;

    private ActivityResultLauncher _activityResultLauncherEdicaoResultadoAtendimento;

    private IDialogView _dialogView;

    /// <summary>
    /// Holds the parameters of the detail screen that is open. NavegarParaDetalhe sets it, and
    /// OnActivityResultDetalheAgenda reads it and clears it so the core learns which item was
    /// shown.
    /// </summary>
    private DetalheAgendaParametros _parametrosDoDetalhe;

    public ListagemAgendaView ViewBinding { get; set; }

    public IObservable<Unit> Activated => _activated;

    public IObservable<Unit> Deactivated => _deactivated;

    public ListagemAgendaAndroidViewModel ViewModel { get; set; }

    object IViewFor.ViewModel
    {
      get => ViewModel;
      // A value of any other type throws InvalidCastException here.
      set => ViewModel = (ListagemAgendaAndroidViewModel)value;
    }

    public static void Apresentar(AppCompatActivity context)
    {
      // Does nothing when the caller is already this list screen, so opening the agenda from
      // itself does not start a second copy.
      if (typeof(ListagemAgenda).IsEquivalentTo(context.GetType())) return;

      // Starts from default parameters, an int of 0 and a default second value, the same baseline
      // that RestaurarParametros uses.
      var parametros = new ListagemAgendaParametros(default(int), default);

      Apresentar(context, parametros);
    }

    public static void Apresentar(AppCompatActivity activity, ListagemAgendaParametros parametros)
    {
      var fluxoApp = new Intent(activity, typeof(ListagemAgenda));
      // The list opens without a transition animation.
      fluxoApp.AddFlags(ActivityFlags.NoAnimation);

      var bundle = PreservarParametros(parametros);

      // This key must match the one that ViewModelFactory reads back from the intent.
      fluxoApp.PutExtra("ListagemAgendaParametros", bundle);

      activity.StartActivity(fluxoApp);
    }

    private ListagemAgendaAndroidViewModel ViewModelFactory()
    {
      var parametros = Intent.GetBundleExtra("ListagemAgendaParametros");

      return ViewModelFactory(parametros);
    }

    public static ListagemAgendaAndroidViewModel ViewModelFactory(Bundle bundle)
    {
      var parametros = RestaurarParametros(bundle);

      var viewModel = new ListagemAgendaAndroidViewModel(parametros);

      return viewModel;
    }

    public static Bundle PreservarParametros(ListagemAgendaParametros parametros)
    {
      var bundle = new Bundle();

      // The parameters write themselves into a SerializationInfo, which is then copied into the
      // bundle, so the bundle format is the one ListagemAgendaParametros.Preservar defines.
      var serializationInfo = SerializationInfoExtensions.Make();

      parametros.Preservar(serializationInfo);

      bundle.PreservarSerializationInfo(serializationInfo);

      return bundle;
    }

    private static ListagemAgendaParametros RestaurarParametros(Bundle bundle)
    {
      // These defaults stay in place for any value that Restaurar does not find in the bundle.
      var parametros = new ListagemAgendaParametros(default(int), default);

      var serializationInfo = SerializationInfoExtensions.Make();

      // Only the keys listed in ChavesDeRestauracao are copied from the bundle.
      bundle.RestaurarSerializationInfo(serializationInfo, ListagemAgendaParametros.ChavesDeRestauracao);

      parametros.Restaurar(serializationInfo);

      return parametros;
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      // Registration comes first because the AndroidX activity-result API requires launchers to be
      // registered before the activity is started.
      RegistrarCallbacksActivityResultLauncher();

      // Passes the factory so that, when a model has to be built, it comes from the intent bundle.
      ViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel(this, ViewModelFactory);

      InicializarViewsDasViewModels();

      ViewBinding = ListagemAgendaView.Inflate(LayoutInflater, null, false);
      // The binding uses this activity as its lifecycle, so its subscriptions follow the same
      // resume and pause cycle.
      ViewBinding.Lifecycle = this;
      ViewBinding.ViewModel = ViewModel.ViewModelCore;

      _dialogView = new DialogView(this);

      AdicionarConteudoPrincipal(ViewBinding.Root);

      InitRecyclerView();

      InitTabLayout();

      InitFab();

      // These bindings exist only between OnResume and OnPause. While paused, the view model's
      // navigation and removal events do not reach this activity.
      this.WhenActivated(disposables =>
      {
        BindNavegarParaDetalhe()
          .DisposeWith(disposables);

        BindNavegarParaEdicaoEvento()
          .DisposeWith(disposables);

        BindNavegarParaResultadoAtendimento()
          .DisposeWith(disposables);

        BindAlarmeDeEventosExclusao()
          .DisposeWith(disposables);
      });

      // When the screen is opened with an event id, it goes straight to that event's detail. For
      // example, EventoId 42 opens the detail of event 42, and EventoId 0 stays on the list.
      if (ViewModel.ViewModelCore.Parametros.EventoId > 0)
        NavegarParaDetalhe(DetalheAgendaParametros.CriarParaDetalheDoEvento(ViewModel.ViewModelCore.Parametros.EventoId));
    }

    private void RegistrarCallbacksActivityResultLauncher()
    {
      _activityResultLauncherDetalheAgenda = ActivityResultLauncherExtensions.RegistrarCallbackActivityResultLauncher(this,
          OnActivityResultDetalheAgenda);

      _activityResultLauncherEdicaoEvento = ActivityResultLauncherExtensions.RegistrarCallbackActivityResultLauncher(this,
          OnActivityResultEdicaoEvento);

      _activityResultLauncherEdicaoResultadoAtendimento = ActivityResultLauncherExtensions.RegistrarCallbackActivityResultLauncher(this,
          OnActivityResultEdicaoResultadoAtendimento);
    }

    private IDisposable BindAlarmeDeEventosExclusao()
    {
      return ViewModel.ViewModelCore.ItemProgramadoRemovido.Subscribe(eventoRemovido =>
      {
        // Each removed item has its stored alarm notification deleted, found by the item's summary
        // id.
        var alarme = Notificacoes.AlarmeDeEventosService.Make(this, false);

        alarme.ExcluirNotificacaoDasPreferencias(eventoRemovido.Sumario.Id);
      });
    }

    private void InicializarViewsDasViewModels()
    {
      // These dialog views are built from the Android view model's dialog models before the main
      // content is added.
      new CarregandoDialogView(this, ViewModel.CarregandoDialogViewModel);

      new SucessoDialogView(this, ViewModel.SucessoDialogViewModel);
    }

    private void InitRecyclerView()
    {
      var adapter = new ListagemAgendaProgramadosAdapter(_dialogView, this, ViewModel.ViewModelCore);

      // Item taps become navigation, a popup edit opens the edit form, and a popup delete starts
      // the asynchronous exclusion through TentarExecutar.
      adapter.AoClicar += (_, itemId) => NavegarParaDetalhe(DetalheAgendaParametros.CriarParaDetalheDoEvento(itemId));
      adapter.AoClicarNoPopupMenuDeEdicao += (_, itemId) => NavegarParaEdicaoEvento(EdicaoEventoParametros.MakeEdicao(itemId));
      adapter.AoClicarNoPopupMenuDeExclusao += (_, itemId) => TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.ExcluirEventoAsync(itemId));
      adapter.AoClicarNoBotaoDeAcao += AoClicarNoBotaoDeAcaoDoItemProgramado;

      ViewBinding.RecyclerViewProgramados.SetAdapter(adapter);
    }

    private void InitTabLayout()
    {
      ObservarViewModel();

      NotificarViewModel();

      void ObservarViewModel()
      {
        this.WhenActivated(disposable =>
        {
          // The selected tab in the model drives the UI. Realizados selects that tab and hides the
          // add button, and any other tab selects Programados and shows it.
          ViewModel.ViewModelCore
            .WhenAnyValue(vm => vm.AbaSelecionada)
            .Subscribe(abaSelecionada =>
            {
              if (abaSelecionada == AbaDaListagemAgendaEnum.Realizados)
              {
                ViewBinding.SelecionarAbaRealizados();

                FabController.Configurar(ViewStates.Gone);
              }
              else
              {
                ViewBinding.SelecionarAbaProgramados();

                FabController.Configurar(ViewStates.Visible);
              }
            })
            .DisposeWith(disposable);
        });
      }

      void NotificarViewModel()
      {
        ViewBinding
            .TabLayout
            .TabSelected += (sender, args) =>
            {
              // The tab position is cast straight to the enum, so the order of the tabs in the
              // layout must match the order of the AbaDaListagemAgendaEnum values.
              ViewModel.ViewModelCore.NotificarAbaSelecionada((AbaDaListagemAgendaEnum)args.Tab.Position);
            };
      }
    }

    private void InitFab()
    {
      var fab = FabController.Fab;

      // The floating button gets the toolbar background tint and a white add icon.
      fab.SupportBackgroundTintList = ColorService.ObterColorStateList(this, Resource.Color.background_toolbar);

      fab.SetImageDrawable(ImageUtils.DrawableMaker(fab, Resource.Drawable.ic_add, Android.Graphics.Color.White));
    }

    private IDisposable BindNavegarParaDetalhe()
    {
      // Gives the navigation service this activity's handler. The returned disposable removes the
      // handler when the activity pauses.
      ViewModel.NavegarParaDetalhe.NotificarActivityAtiva(NavegarParaDetalhe);

      return Disposable.Create(() => { ViewModel.NavegarParaDetalhe.NotificarActivityInativa(); });
    }

    private IDisposable BindNavegarParaEdicaoEvento()
    {
      ViewModel.NavegarParaEdicaoEvento.NotificarActivityAtiva(NavegarParaEdicaoEvento);

      return Disposable.Create(() => { ViewModel.NavegarParaEdicaoEvento.NotificarActivityInativa(); });
    }

    private IDisposable BindNavegarParaResultadoAtendimento()
    {
      ViewModel.NavegarParaEdicaoResultadoAtendimento.NotificarActivityAtiva(NavegarParaResultadoAtendimento);

      return Disposable.Create(() => { ViewModel.NavegarParaEdicaoResultadoAtendimento.NotificarActivityInativa(); });
    }

    private void NavegarParaDetalhe(DetalheAgendaParametros parametros)
    {
      // Roteiro events never open a detail. The request is dropped, and _parametrosDoDetalhe keeps
      // its previous value.
      if (parametros.EhEventoRoteiro) return;

      _parametrosDoDetalhe = parametros;

      var intent = new Intent(this, typeof(DetalheAgenda));
      // The detail screen receives the model kind as an int and the model id under the keys that
      // DetalheAgenda defines.
      intent.PutExtra(DetalheAgenda.ChaveParametroModel, (int)parametros.Model);
      intent.PutExtra(DetalheAgenda.ChaveParametroModelId, parametros.ModelId);

      _activityResultLauncherDetalheAgenda.Launch(intent);
    }

    private void OnActivityResultDetalheAgenda(Intent intent, [Android.Runtime.GeneratedEnum] Result result)
    {
      // The result code is ignored. The return is reported only when a detail was opened through
      // NavegarParaDetalhe and a view model exists.
      if (_parametrosDoDetalhe is not null && ViewModel is not null)
        TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.NotificarAoRetornarDoDetalheAsync(_parametrosDoDetalhe));

      // Cleared so that a later result cannot report a detail that is no longer open.
      _parametrosDoDetalhe = null;
    }

    private void OnActivityResultEdicaoEvento(Intent intent, [Android.Runtime.GeneratedEnum] Result result)
    {
      // The return from editing is reported whatever the result code, so saving and cancelling are
      // treated the same here.
      if (ViewModel is not null)
        TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.NotificarAoRetornarDaEdicaoEvento());
    }

    private void OnActivityResultEdicaoResultadoAtendimento(Intent intent, [Android.Runtime.GeneratedEnum] Result result)
    {
      if (ViewModel is not null)
        TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.NotificarAoRetornarDaEdicaoResultadoAtendimento());
    }

    private void NavegarParaEdicaoEvento(EdicaoEventoParametros parametros)
    {
      // Passes this launcher's Launch, so the edit screen's result comes back to
      // OnActivityResultEdicaoEvento.
      EdicaoEvento.Apresentar(this, parametros, _activityResultLauncherEdicaoEvento.Launch);
    }

    private void NavegarParaResultadoAtendimento(EdicaoResultadoAtendimentoParametros parametros)
    {
      EdicaoResultadoAtendimento.Apresentar(this, parametros, _activityResultLauncherEdicaoResultadoAtendimento.Launch);
    }

    public void AplicarFiltro(FiltroDaAgenda filtro)
    {
      // Hands the filter to the core view model's AplicarFiltroCommand.
      ViewModel.ViewModelCore.AplicarFiltroCommand.Execute(filtro);
    }

    protected override void OnPause()
    {
      base.OnPause();

      // Runs after base.OnPause and ends all WhenActivated subscriptions.
      _deactivated.OnNext(Unit.Default);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
    {
      // Forwards permission results to Xamarin.Essentials so its pending permission requests can
      // complete.
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override void OnResume()
    {
      base.OnResume();

      // Runs after base.OnResume and starts the WhenActivated subscriptions again.
      _activated.OnNext(Unit.Default);
    }

    #endregion

    public override bool OnCreateOptionsMenu(IMenu menu)
    {
      MenuInflater.Inflate(Resource.Menu.lista_agenda, menu);

      return base.OnCreateOptionsMenu(menu);
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      // The filter item consumes the click. Every other item goes to the base drawer handling.
      if (item.ItemId == Resource.Id.action_filtro_agenda)
      {
        ExibirBottomSheetFiltro();

        return true;
      }

      return base.OnOptionsItemSelected(item);

      void ExibirBottomSheetFiltro()
      {
        // The filter sheet opens with the filter that is currently applied in the core view model.
        var fragment = FiltroAgendaFragment.Make(ViewModel.ViewModelCore.Filtro);

        fragment.Show(SupportFragmentManager, nameof(FiltroAgendaFragment));
      }
    }

    public override void AcaoFloatActionButton()
    {
      base.AcaoFloatActionButton();

      var abaSelecionada = ViewModel.ViewModelCore.AbaSelecionada;

      // Only the Programados tab opens the new-event form. On Realizados the button is hidden and
      // nothing happens here.
      if (abaSelecionada is AbaDaListagemAgendaEnum.Programados)
      {
        EdicaoEvento.Apresentar(this, parametros: EdicaoEventoParametros.MakeCadastro(), _activityResultLauncherEdicaoEvento.Launch);
      }
    }

    private void AoClicarNoBotaoDeAcaoDoItemProgramado(object sender, ItemProgramadoAgendaViewState itemProgramado)
    {
      // The dialog view goes to the core so it can show dialogs while it completes the item.
      TaskExceptions.TentarExecutar(ViewModel.ViewModelCore.RealizarItemAsync(itemProgramado, _dialogView));
    }
  }
}
