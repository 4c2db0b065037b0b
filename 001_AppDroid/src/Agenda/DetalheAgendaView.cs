/*
 * Wraps the inflated agenda-detail layout. It finds each child view, wraps it in a small view
 * object and keeps a skeleton overlay on screen until the core reports it is initialized. Setting
 * ViewModel hands each sub-view its part of the core view model and rebuilds the bindings. The
 * bindings exist only while Lifecycle is activated: every change of IsActivated disposes the
 * current set and, if active, creates a new one. The child views' lifecycles are bound to this
 * one, so activation reaches them too.
 */
#region using

using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using App.Droid.Extensions;
using App.Droid.Utils;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Widget;
using App.Droid.Utils.UI.Converters;
using Core.Agenda;
using Core.Agenda.UI;
using Core.Infraestrutura;
using Google.Android.Material.AppBar;
using Google.Android.Material.Button;
using Google.Android.Material.FloatingActionButton;
using ReactiveUI;
using MaterialDividerItemDecoration = Google.Android.Material.Divider.MaterialDividerItemDecoration;

#endregion

namespace App.Droid.Agenda;

public sealed class DetalheAgendaView : IViewFor<DetalheAgendaViewModel>
{
	#region Properties

	/// <summary>
	/// Stays null until the activity assigns ViewModel right after Inflate.
	/// </summary>
	private DetalheAgendaViewModel _viewModel = null!;

	public static int LayoutId => Resource.Layout.DetalheAgendaView;
	public LifecycleViewModel Lifecycle { get; } = new();
	object? IViewFor.ViewModel
	{
		get => ViewModel;
		set => ViewModel = (DetalheAgendaViewModel)value!;
	}
	public DetalheAgendaViewModel ViewModel {
		get => _viewModel;
		// Sub-view models are assigned first so that AtualizarDataBinding rebinds against the new
		// view model; a null value throws at the first member access.
		set {
			_viewModel = value;
			TopAppBar.ViewModel = _viewModel.BarraDeTitulo;			
			BotaoPrimario.ViewModel = _viewModel.BotaoPrimario;
			BotaoSecundario.ViewModel = _viewModel.BotaoSecundario;
			Resultado.ViewModel = _viewModel.Resultado;
			Detalhes.ViewModel = _viewModel.Detalhes;
			Cliente.ViewModel = _viewModel.Cliente;
			Cnpj.ViewModel = _viewModel.Cnpj;
			Responsavel.ViewModel = _viewModel.Responsavel;
			Tipo.ViewModel = _viewModel.Tipo;
			Roteiro.ViewModel = _viewModel.Roteiro;
			Telefone.ViewModel = _viewModel.Telefone;
			Endereco.ViewModel = _viewModel.Endereco;								
			AtualizarDataBinding();
		}
	}
	public Context Context => Root.Context;
	public ViewGroup Root { get; }	
	public SkeletonView Skeleton { get; }
	public TopAppBarView TopAppBar { get; }
	public FloatingActionButton Fab { get; }
	public BotaoView BotaoPrimario { get; }
	public BotaoView BotaoSecundario { get; }

	public View ResultadoDivisor { get; }
	public ResultadoAtendimentoView Resultado { get; }
	
	public CampoDetalheView Detalhes { get; }
	public CampoDetalheView Cliente { get; }
	public CampoDetalheView Cnpj { get; }
	public CampoDetalheView Responsavel { get; }
	public CampoDetalheView Tipo { get; }
	public CampoDetalheView Roteiro { get; }
	public CampoDetalheView Telefone { get; }
	public CampoDetalheView Endereco { get; }
	#endregion

	#region Constructors & Destructors

	private DetalheAgendaView(ViewGroup root)
	{
		Root = root;

		// The skeleton is shown from construction and dismissed by BindSkeleton once the core is
		// initialized.
		Skeleton = SkeletonView.Make(root);
		Skeleton.Apresentar();

		// The title passes through EstilizarTitulo, which bolds its first word.
		TopAppBar = new TopAppBarView(Root.FindViewById<AppBarLayout>(Resource.Id.barra_titulo)!) {
			EstilizarTitulo = EstilizarTitulo
		};
		Fab = Root.FindViewById<FloatingActionButton>(Resource.Id.botao_fab)!;

		BotaoPrimario = new BotaoView(Root.FindViewById<MaterialButton>(Resource.Id.botao_primario)!);
		BotaoSecundario = new BotaoView(Root.FindViewById<MaterialButton>(Resource.Id.botao_secundario)!);
		
		ResultadoDivisor = Root.FindViewById<View>(Resource.Id.divisor_resultado)!;
		Resultado = ResultadoAtendimentoView.Make(root);
		
		Detalhes = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.container_detalhes)!);
		Cliente = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.container_cliente)!);
		Cnpj = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.container_cnpj)!);
		Responsavel = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.container_responsavel)!);
		Tipo = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.container_tipo_agenda)!);
		Roteiro = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.container_roteiro)!);
		Telefone = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.container_telefone)!);
		Endereco = new CampoDetalheView(Root.FindViewById<ViewGroup>(Resource.Id.container_endereco)!);
		
		// Child lifecycles are linked before the IsActivated subscription below, so activation
		// reaches every child.
		BindLifecycleDosCampos();
		InicializarIconesDosCampos();

		// Lifecycle
		Lifecycle.WhenAnyValue(x => x.IsActivated).Subscribe(_ => AtualizarDataBinding());

	}
	#endregion

	#region Methods

	#region Bindings

		#region Dispose

		/// <summary>
		/// Holds the current set of bindings; it is null before the first activation.
		/// </summary>
		private IDisposable? _dataBindings;

		private void AtualizarDataBinding()
		{
			// Disposal comes before the activation check, so deactivation removes every binding
			// and activation builds a fresh set. WhenAnyValue emits the current value when
			// subscribed, so this also runs once in the constructor.
			_dataBindings?.Dispose();
			if(!Lifecycle.IsActivated)
				return;

			_dataBindings = new System.Reactive.Disposables.CompositeDisposable
			{
				BindEditavel(),
				BindSkeleton(),
				BindIconeDoTipo(),
				BindResultadoDivisor(),				
				BindDetalheCorDoValor()
			};
		}

		#endregion

		/// <summary>
		/// The FAB is visible only while the entry is editable, converted through
		/// BooleanoParaViewState.
		/// </summary>
		private IDisposable BindEditavel() => this.OneWayBind(ViewModel, vm => vm.Editavel, view => view.Fab.Visibility, ConversoresDeValor.BooleanoParaViewState);
		
		/// <summary>
		/// Where lets only true through and TakeUntil completes on that first true, so one
		/// subscription dismisses the skeleton at most once.
		/// </summary>
		private IDisposable BindSkeleton()
			=> ViewModel.WhenAnyValue(vm => vm.Inicializado).Where(valor => valor == true).TakeUntil(valor => valor == true)
				.Subscribe(async _ =>
				{
					await Task.Delay(100); // Fading mais suave
					// The dismissal task runs through TentarExecutar instead of being awaited.
					TaskExceptions.TentarExecutar(Skeleton.DispensarComAnimacaoAsync());
				});
				

		/// <summary>
		/// The icon of the Tipo field follows the current type, mapped by ObterIcone.
		/// </summary>
		private IDisposable BindIconeDoTipo()
		{
			return ViewModel.Tipo.WhenAnyValue(vm => vm.Tipo)
				.Select(tipo => tipo.ObterIcone())
				.Subscribe(Tipo.AtribuirIcone);
		}

		/// <summary>
		/// The divider is shown only when both the result and the details are visible; for example,
		/// (true, false) gives false, so the divider is hidden.
		/// </summary>
		private IDisposable BindResultadoDivisor()
		{
			return ViewModel
				.WhenAnyValue(vm => vm.Resultado.Visivel, vm=> vm.Detalhes.Visivel)
				.Select(props =>
				{
					(bool visibilidadeDoResultado, bool visibilidadeDosDetalhes) = props;
					return visibilidadeDoResultado && visibilidadeDosDetalhes;
				})
				.Select(ConversoresDeValor.BooleanoParaViewState)
				.BindTo(this, view => view.ResultadoDivisor.Visibility);
		}

		/// <summary>
		/// Attendance entries colour the details value with azul_claro; events and any other value
		/// keep the field's default colour list.
		/// </summary>
		private IDisposable BindDetalheCorDoValor()
		{
			return this.OneWayBind(ViewModel, vm => vm.Model, view => view.Detalhes.ValorColorStateList, model =>
			{
				return model switch {
					DetalheAgendaModelEnum.Evento => Detalhes.ValorColorStateListPadrao,
					DetalheAgendaModelEnum.Atendimento => ColorService.ObterColorStateList(Context, Resource.Color.azul_claro),
					_ => Detalhes.ValorColorStateListPadrao,
				};
			});		
		}

	#endregion

	#region Preparacao

	/// <summary>
	/// Links every child view's lifecycle to this view's, so the activity's activation reaches each
	/// field.
	/// </summary>
	private void BindLifecycleDosCampos()
	{
		TopAppBar.Lifecycle.BindParent(Lifecycle);
		BotaoPrimario.Lifecycle.BindParent(Lifecycle);
		BotaoSecundario.Lifecycle.BindParent(Lifecycle);

		Resultado.Lifecycle.BindParent(Lifecycle);		
		Detalhes.Lifecycle.BindParent(Lifecycle);

		Cliente.Lifecycle.BindParent(Lifecycle);
		Cnpj.Lifecycle.BindParent(Lifecycle);
		Responsavel.Lifecycle.BindParent(Lifecycle);
		Tipo.Lifecycle.BindParent(Lifecycle);

		Roteiro.Lifecycle.BindParent(Lifecycle);
		Telefone.Lifecycle.BindParent(Lifecycle);
		Endereco.Lifecycle.BindParent(Lifecycle);		
	}

	private void InicializarIconesDosCampos()
	{
		// One colour, the theme's primary-dark resource, is used for all field icons; Tipo gets
		// only the colour here, since BindIconeDoTipo sets its icon.
		var corIcones = Root.Context.AppTheme().ColorPrimaryDarkResId;

		Cliente.AtribuirIcone(Resource.Drawable.outline_business_center_24);
		Cliente.AtribuirIconeCor(corIcones);

		Cnpj.AtribuirIcone(Resource.Drawable.outline_business_center_24);
		Cnpj.AtribuirIconeCor(corIcones);

		Responsavel.AtribuirIcone(Resource.Drawable.outline_business_24);
		Responsavel.AtribuirIconeCor(corIcones);

		Tipo.AtribuirIconeCor(corIcones);

		Roteiro.AtribuirIcone(Resource.Drawable.outline_alt_route_24);
		Roteiro.AtribuirIconeCor(corIcones);

		Telefone.AtribuirIcone(Resource.Drawable.outline_phone_24);
		Telefone.AtribuirIconeCor(corIcones);

		Endereco.AtribuirIcone(Resource.Drawable.outline_location_on_24);
		Endereco.AtribuirIconeCor(corIcones);
	}
	
	/// <summary>
	/// The part before the first space, as returned by SepararPelaPrimeiraOcorrencia, is bolded
	/// with an ExclusiveExclusive span, so text appended after it is not bold; then the space and
	/// the rest are appended.
	/// </summary>
	private Java.Lang.ICharSequence EstilizarTitulo(string titulo)
	{
		var sb = new SpannableStringBuilder();
		var separador = ' ';

		var (tipoEvento, nomeEvento) = titulo.SepararPelaPrimeiraOcorrencia(separador);
		sb.Append(tipoEvento, new StyleSpan(TypefaceStyle.Bold), SpanTypes.ExclusiveExclusive)
			.Append(separador)
			.Append(nomeEvento);
		
		return sb;		
	}

	#endregion

	/// <summary>
	/// The inflated result must be a ViewGroup for the cast; with attachToRoot true, Android
	/// returns the given root instead of the layout's own root. The activity passes null and false.
	/// </summary>
	public static DetalheAgendaView Inflate(LayoutInflater layoutInflater, ViewGroup? root, bool attachToRoot)
		=> new((ViewGroup)layoutInflater.Inflate(LayoutId, root, attachToRoot)!);

	#endregion
}
