#nullable enable
using App.Droid.Utils.Lifecycle;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

namespace App.Droid.Utils.UI
{
    /// <summary>
    /// Carregando dialog à nível de activity (é melhor do que carregando na View, porque
    /// aí ele sobrepõe até a toolbar, bottom bar, etc).
    ///
    /// Adiciona um Fragment da View CarregandoDialogFragment em cima da activity que foi solicitado.
    /// Ao ficar invisível, dá um Dismiss no seu Fragment.
    /// </summary>
    public class CarregandoDialogView
    {
        private readonly AppCompatActivity _activity;

        private readonly CarregandoDialogAndroidViewModel _viewModel;

        public CarregandoDialogView(AppCompatActivity activity, CarregandoDialogAndroidViewModel viewModel)
        {
            _activity = activity;

            _viewModel = viewModel;

            Init();
        }

        private void Init()
        {
            // Registers the given instance as the activity's shared view model so the fragment
            // later gets this same object.
            _activity.ObterViewModel(() => _viewModel);

            InitBindings();
        }

        private void InitBindings()
        {
            _viewModel.EhVisivel.Observe(_activity, LiveDataObserverFactory.CreateBooleanObserver(it =>
            {
                // A false value is ignored here; dismissal happens inside
                // CarregandoDialogFragment.
                if (!it)
                {
                    return;
                }

                CarregandoDialogFragment.Apresentar(_activity.SupportFragmentManager);
            }));
        }
    }
}
