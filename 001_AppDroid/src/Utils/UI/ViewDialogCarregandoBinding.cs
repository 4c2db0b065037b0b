/*
 * Inflates view_dialog_carregando and keeps its progress TextView. When AndroidViewModel is
 * assigned, it mirrors the view model's TextoDoProgresso into that TextView.
 */
using AndroidX.Lifecycle;
using Android.Views;
using Android.Widget;

namespace App.Droid.Utils.UI;

public class ViewDialogCarregandoBinding
{
    private CarregandoDialogAndroidViewModel _viewModel = null!;

    private ViewDialogCarregandoBinding(View root)
    {
        Root = root;
        ViewDialogProgressText = Root.FindViewById<TextView>(Resource.Id.viewDialogProgressText);
    }

    public ILifecycleOwner? LifecycleOwner { get; set; }
    public View Root { get; }

    public CarregandoDialogAndroidViewModel AndroidViewModel
    {
        get => _viewModel;
        // Set LifecycleOwner before this property, because the setter binds at once and passes
        // LifecycleOwner with a null-forgiving operator. Each assignment adds another observer
        // without removing earlier ones.
        set
        {
            _viewModel = value;
            AtualizarDataBinding();
        }
    }
    
    public TextView ViewDialogProgressText { get; }

    private void AtualizarDataBinding()
    {
        BindText();
    }

    private void BindText()
    {
        _viewModel.TextoDoProgresso.Observe(LifecycleOwner!,
            LiveDataObserverFactory.CreateStringObserver(textoDoProgresso => ViewDialogProgressText.Text = textoDoProgresso)
        );
    }

    public static ViewDialogCarregandoBinding Inflate(LayoutInflater inflater)
    {
        // The root is inflated with no parent, so the caller must attach it, for example as a
        // dialog's content view.
        return new ViewDialogCarregandoBinding(
            inflater.Inflate(Resource.Layout.view_dialog_carregando, null)
        );
    }
}
