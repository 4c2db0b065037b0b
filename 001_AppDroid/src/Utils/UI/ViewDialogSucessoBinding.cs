/*
 * Inflates view_dialog_sucesso. Once ViewModel is assigned, it writes each TextoDoSucesso value
 * into its text view through ObservarTextoDoSucesso.
 */
using AndroidX.Lifecycle;
using Android.Views;
using Android.Widget;

namespace App.Droid.Utils.UI;

public class ViewDialogSucessoBinding
{
    private SucessoDialogViewModel _viewModel = null!;

    private ViewDialogSucessoBinding(View root)
    {
        Root = root;
        ViewDialogSucessoTexto = Root.FindViewById<TextView>(Resource.Id.viewDialogSucessoTexto);
    }

    public ILifecycleOwner? LifecycleOwner { get; set; }
    public View Root { get; }

    public SucessoDialogViewModel ViewModel
    {
        get => _viewModel;
        // LifecycleOwner has to be set first, as SucessoDialogFragment does, because the setter
        // binds straight away using it.
        set
        {
            _viewModel = value;
            AtualizarDataBinding();
        }
    }
    
    public TextView ViewDialogSucessoTexto { get; }

    private void AtualizarDataBinding()
    {
        BindText();
    }

    private void BindText()
    {
        _viewModel.ObservarTextoDoSucesso(LifecycleOwner!, texto =>
            ViewDialogSucessoTexto.Text = texto
        );
    }

    public static ViewDialogSucessoBinding Inflate(LayoutInflater inflater)
    {
        // Inflated with no parent; SucessoDialogFragment places Root in its AlertDialog with
        // SetView.
        return new ViewDialogSucessoBinding(
            inflater.Inflate(Resource.Layout.view_dialog_sucesso, null)
        );
    }
}
