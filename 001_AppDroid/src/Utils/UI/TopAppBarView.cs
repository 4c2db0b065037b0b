/*
 * Binds a BarraDeTituloViewModel's Titulo to both the Toolbar and the CollapsingToolbarLayout, and
 * its Subtitulo to the Toolbar, using ReactiveUI one-way bindings. The bindings exist only while
 * Lifecycle is activated. Setting ViewModel, or a change in IsActivated, disposes the current set
 * and builds a new one when active. It also wires the toolbar's navigation button to finish an
 * activity or dismiss a dialog fragment.
 */
using System.Reactive.Disposables;
using Android.Graphics;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Text;
using Android.Views;
using AndroidX.Fragment.App;
using Core.Infraestrutura.UI;
using ReactiveUI;
using Google.Android.Material.AppBar;
using Java.Lang;
using Typeface = Android.Graphics.Typeface;

namespace App.Droid.Utils.UI;

public sealed class TopAppBarView : IViewFor<BarraDeTituloViewModel>, IActivatableView
{
    private IDisposable _dataBindings = null!;
    private BarraDeTituloViewModel _viewModel = null!;

    object IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (BarraDeTituloViewModel)value;
    }

    public BarraDeTituloViewModel ViewModel
    {
        get => _viewModel;
        set
        {
            _viewModel = value;
            AtualizarDataBinding();
        }
    }

    public Core.Agenda.UI.LifecycleViewModel Lifecycle { get; } = new();

    /// <summary>
    /// The converter is captured when the bindings are built. Assign it before activation or before
    /// setting ViewModel for it to take effect.
    /// </summary>
    public Func<string, ICharSequence> EstilizarTitulo { get; set; } = titulo => new SpannableStringBuilder(titulo);

    public TopAppBarView(AppBarLayout appBarLayout)
    {
        Root = appBarLayout;
        CollapsingToolbarLayout = Root.FindViewById<CollapsingToolbarLayout>(Resource.Id.topAppBarCollapsingToolbarLayout);
        Toolbar = Root.FindViewById<Toolbar>(Resource.Id.topAppBarToolbar);

        // WhenAnyValue emits the current value at once, so this runs during construction and does
        // nothing while inactive.
        Lifecycle
            .WhenAnyValue(x => x.IsActivated)
            .Subscribe(_ => AtualizarDataBinding());
    }

    public AppBarLayout Root { get; }
    public CollapsingToolbarLayout CollapsingToolbarLayout { get; }
    public Toolbar Toolbar { get; }

    /// <summary>
    /// Each call adds another handler, and nothing removes earlier ones.
    /// </summary>
    public void RegistrarEventoBotaoVoltar(AppCompatActivity activity)
    {
        Toolbar.NavigationClick += delegate { activity.Finish(); };
    }

    public void RegistrarEventoBotaoVoltar(DialogFragment fragment)
    {
        Toolbar.NavigationClick += delegate { fragment.Dismiss(); };
    }

    private void AtualizarDataBinding()
    {
        // The null-conditional covers the first call, when no bindings exist yet.
        _dataBindings?.Dispose();

        if (!this.Lifecycle.IsActivated) return;

        _dataBindings = new CompositeDisposable
        {
            BindTitulo(),
            BindSubtitulo()
        };
    }

    private IDisposable BindTitulo()
    {
        return new CompositeDisposable
        {
            this.OneWayBind(
                ViewModel,
                vm => vm.Titulo,
                view => view.Toolbar.TitleFormatted,
                EstilizarTitulo
            ),
            this.OneWayBind(
                ViewModel,
                vm => vm.Titulo,
                view => view.CollapsingToolbarLayout.TitleFormatted,
                EstilizarTitulo
            )
        };
    }

    private IDisposable BindSubtitulo()
    {
        return this.OneWayBind(
            ViewModel,
            vm => vm.Subtitulo,
            view => view.Toolbar.Subtitle
        );
    }
}
