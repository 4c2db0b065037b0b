/*
 * Shows a new SucessoDialogFragment each time the given view model's EhVisivel becomes true while
 * the activity is observing it. The view model is first passed to the activity's ObterViewModel
 * factory. The fragment looks up its SucessoDialogViewModel through ObterViewModel on the same
 * activity.
 */
using AndroidX.AppCompat.App;
using App.Droid.Utils.Lifecycle;

namespace App.Droid.Utils.UI;

public class SucessoDialogView
{
    private readonly AppCompatActivity _activity;
    private readonly SucessoDialogViewModel _viewModel;

    public SucessoDialogView(AppCompatActivity activity, SucessoDialogViewModel viewModel)
    {
        _activity = activity;
        _viewModel = viewModel;

        Inicializar();
    }

    private void Inicializar()
    {
        _activity.ObterViewModel(() => _viewModel);
        InicializarBindings();
    }

    private void InicializarBindings()
    {
        _viewModel.ObservarEhVisivel(_activity, ehVisivel =>
        {
            if (!ehVisivel) return;
            SucessoDialogFragment.Apresentar(_activity.SupportFragmentManager);
        });
    }
}
