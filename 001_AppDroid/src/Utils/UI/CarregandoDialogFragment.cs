/*
 * Shows a loading dialog with a data-bound layout that the user cannot cancel, and dismisses
 * itself when the activity's shared CarregandoDialogAndroidViewModel reports EhVisivel as false.
 * OnCreateView inflates the binding, OnActivityCreated links it to the view model and starts
 * observing, and OnResume blocks cancellation each time the fragment resumes.
 */
#nullable enable
using Android.OS;
using Android.Views;
using App.Droid.Utils.Lifecycle;
using AndroidX.Fragment.App;

namespace App.Droid.Utils.UI
{
    /// <summary>
    /// Dialog infinito, sem criação de builder.
    /// </summary>
    public class CarregandoDialogFragment : DialogFragment
    {
        private const string TagDoFragmento = nameof(CarregandoDialogFragment);

        private ViewDialogCarregandoBinding _binding;

        private CarregandoDialogAndroidViewModel _viewModel;

        // Obtem a view model que está sendo compartilhada com a CarregandoDialogView na activity para esconder o carregando quando
        // for solicitado.
        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            _viewModel = Activity.ObterViewModel<CarregandoDialogAndroidViewModel>();

            // _binding is already set here, because the framework calls OnCreateView before
            // OnActivityCreated.
            _binding.AndroidViewModel = _viewModel;

            _viewModel.EhVisivel.Observe(this, LiveDataObserverFactory.CreateBooleanObserver(ehVisivel =>
            {
                // A true value leaves the dialog open; only a change to false dismisses it.
                if (ehVisivel)
                {
                    return;
                }

                Dismiss();
            }));
        }

        public override Android.App.Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);

            dialog.RemoverTituloAbaixoDeAndroidVelhoOnCreateDialog();

            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _binding = ViewDialogCarregandoBinding.Inflate(inflater);

            _binding.LifecycleOwner = this; // Eles observam LiveDatas

            return _binding.Root;
        }

        public override void OnResume()
        {
            base.OnResume();

            this.ImpedirCancelamentoDoUsuario();
        }

        /// <summary>
        /// Each call creates and shows a new fragment under the same tag.
        /// </summary>
        public static CarregandoDialogFragment Apresentar(FragmentManager fragmentManager)
        {
            var dialogFragment = new CarregandoDialogFragment();

            dialogFragment.Show(fragmentManager, TagDoFragmento);

            return dialogFragment;
        }
    }
}
