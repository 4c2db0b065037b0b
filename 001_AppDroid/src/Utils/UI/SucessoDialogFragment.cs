/*
 * Builds the success AlertDialog from the activity's SucessoDialogViewModel and keeps the two in
 * step. Button clicks and cancels are reported to the view model, and the dialog dismisses itself
 * when the view model's EhVisivel turns false. OnCreateDialog runs the setup in a fixed order:
 * view model, then binding, then dialog.
 */
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using App.Droid.Utils.Lifecycle;

namespace App.Droid.Utils.UI;

public class SucessoDialogFragment : DialogFragment
{
    private const string TagDoFragmento = "SucessoDialogFragment";

    private ViewDialogSucessoBinding? _bindings;
    private SucessoDialogViewModel? _viewModel;

    private void IniciarBindingDaView()
    {
        if (Activity is null) throw new InvalidOperationException("Activity não pode ser null");

        _bindings = ViewDialogSucessoBinding.Inflate(Activity.LayoutInflater);
        // LifecycleOwner must be set before ViewModel, because the ViewModel setter starts
        // observing with it immediately.
        _bindings.LifecycleOwner = this;
        _bindings.ViewModel = _viewModel;
    }

    private void IniciarViewModels()
    {
        _viewModel = Activity.ObterViewModel<SucessoDialogViewModel>();

        _viewModel.ObservarEhVisivel(this, ehVisivel =>
        {
            if (ehVisivel) return;
            Dismiss();
        });
    }

    private AlertDialog CriarDialog()
    {
        return new AlertDialog.Builder(Context)
            .SetView(_bindings!.Root)
            .SetPositiveButton(_viewModel!.ValorDoTextoDoBotao,
                delegate(object sender, DialogClickEventArgs args)
                {
                    _viewModel.NotificarQueUsuarioClicouNoBotaoPositivo();
                }
            )
            .SetOnCancelListener(this)
            .SetOnDismissListener(this)
            .Create();
    }

    public override void OnCancel(IDialogInterface dialog)
    {
        _viewModel!.NotificarOnDialogCancel();
    }

    public override void OnDismiss(IDialogInterface dialog)
    {
        _viewModel!.NotificarOnDialogDismissed();
    }

    public override Android.App.Dialog OnCreateDialog(Bundle? savedInstanceState)
    {
        // The view model comes first, since both the binding and the dialog read _viewModel.
        IniciarViewModels();
        IniciarBindingDaView();
        
        return CriarDialog();
    }

    public static SucessoDialogFragment Apresentar(FragmentManager fragmentManager)
    {
        var fragment = new SucessoDialogFragment();

        fragment.Show(fragmentManager, TagDoFragmento);

        return fragment;
    }
}
