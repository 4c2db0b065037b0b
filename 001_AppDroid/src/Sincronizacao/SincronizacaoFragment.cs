/*
 * Hosts the sync screen in a dialog the user cannot cancel and relays its outcome to the caller.
 * Apresentar removes any earlier dialog under the same tag, builds a view model with metrics and
 * shows a new fragment through a back-stack transaction. During creation the fragment restores
 * saved state, resolves its view model and inflates SincronizacaoView. It forwards the finish and
 * cancel events through its own events, starts the sync once the view exists, and dismisses itself
 * when Fechar turns true. OnDestroy detaches every handler and clears the public events.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using App.Droid.Metricas;
using App.Droid.Utils.Lifecycle;
using Core.Colaboradores;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao.UI;

namespace App.Droid.Sincronizacao
{
    public class SincronizacaoFragment : DialogFragment
    {
        private const string DialogTag = "SincronizacaoFragment";

        private SincronizacaoAndroidViewModel _viewModel;
        private SincronizacaoView _sincronizacaoView;
        private SincronizacaoFragmentSavedInstanceStateBundle _savedInstanceStateBundle;

        public event EventHandler<SincronizacaoFinalizadaEventArgs> AoFinalizarSincronizacaoComResultado;
        public event EventHandler AoFinalizarSincronizacao;
        public event Action Cancelado;

        /// <summary>
        /// Called only by Apresentar to hand over a ready view model. A fragment that Android
        /// rebuilds goes through the public parameterless constructor instead and starts with
        /// _viewModel null.
        /// </summary>
        private SincronizacaoFragment(SincronizacaoAndroidViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public SincronizacaoFragment()
        {
        }

        #region Ciclo de Vida do Fragment

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            // Built before ObterViewModel because the fallback factory reads the saved display
            // mode from it and logs its contents.
            _savedInstanceStateBundle = new SincronizacaoFragmentSavedInstanceStateBundle(savedInstanceState);
            ObterViewModel();
        }

        private void ObterViewModel()
        {
            _viewModel = this.ObterViewModel(ObterOuCriarViewModel);
        }

        /// <summary>
        /// Passed as the factory to the ObterViewModel extension. It returns the instance given to
        /// the private constructor when there is one. Otherwise it logs an unexpected-failure error
        /// with the saved-state details and builds a new view model from the saved display mode,
        /// without metrics.
        /// </summary>
        private SincronizacaoAndroidViewModel ObterOuCriarViewModel()
        {
            if (_viewModel != null) return _viewModel;

            DevLogGateway.LogarErro(
                new FalhaInesperadaException("A ViewModel do SincronizacaoFragment está nula."),
                _savedInstanceStateBundle.ConverterParaDicionario());

            return new SincronizacaoAndroidViewModel(
                ModoDeVisualizacaoViewModel.MakeFromEnum(_savedInstanceStateBundle.ModoDeVisualizacaoEnum));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _sincronizacaoView = SincronizacaoView.Inflate(inflater, container, _viewModel);

            // These handlers are attached to the view model reached through _sincronizacaoView,
            // and OnDestroy removes them from that same object.
            _sincronizacaoView.ViewModel.AoFinalizarSincronizacaoComResultado += ViewModelOnAoFinalizarSincronizacaoComResultado;
            _sincronizacaoView.ViewModel.AoFinalizarSincronizacao += ViewModelOnAoFinalizarSincronizacao;
            _sincronizacaoView.ViewModel.AoReiniciarAplicativo += ViewModelOnAoReiniciarAplicativo;

            _sincronizacaoView.Cancelado += AoCancelar;

            // With Cancelable false, the back key and outside touches do not dismiss the dialog.
            // It closes only through Fechar or after the view's own cancel event reaches the
            // caller.
            ImpedirCancelamentoDoUsuario();

            return _sincronizacaoView.Root;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Starts the sync. The wrapper view model ignores every call after the first.
            _viewModel.NotificarViewVisivel();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // Window.RequestFeature must run before the dialog's content is set, which is why it
            // is applied here to the freshly created dialog.
            RemoverTitulo(dialog);

            return dialog;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Stores a flag showing that saving ran, whether the view model was null, and the
            // display mode. A rebuilt fragment uses these to recreate the view model.
            _savedInstanceStateBundle.OnSaveInstanceState(outState, _viewModel);
        }

        public override void OnDestroy()
        {
            // The null checks cover a fragment that is destroyed before OnCreateView ran.
            var viewModel = _sincronizacaoView?.ViewModel;
            if (viewModel is not null)
            {
                viewModel.AoFinalizarSincronizacaoComResultado -= ViewModelOnAoFinalizarSincronizacaoComResultado;
                viewModel.AoFinalizarSincronizacao -= ViewModelOnAoFinalizarSincronizacao;
                viewModel.AoReiniciarAplicativo -= ViewModelOnAoReiniciarAplicativo;
                viewModel.FecharAtualizado -= ViewModelOnFecharAtualizado;
            }

            if (_sincronizacaoView != null)
            {
                _sincronizacaoView.Cancelado -= AoCancelar;
                _sincronizacaoView.NotificarOnDestroy();
            }

            // Clearing the public events drops the subscribers, so this fragment no longer keeps
            // them reachable.
            AoFinalizarSincronizacaoComResultado = null;
            AoFinalizarSincronizacao = null;
            Cancelado = null;
            base.OnDestroy();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The current Fechar value is applied before subscribing. A close requested while the
            // fragment was stopped therefore still dismisses it when it starts again.
            ViewModelOnFecharAtualizado(_sincronizacaoView.ViewModel.Fechar);
            _sincronizacaoView.ViewModel.FecharAtualizado += ViewModelOnFecharAtualizado;
        }

        public override void OnStop()
        {
            base.OnStop();
            // Removing the handler here keeps the event from calling Dismiss while the fragment is
            // stopped. OnStart picks up any change it missed.
            _sincronizacaoView.ViewModel.FecharAtualizado -= ViewModelOnFecharAtualizado;
        }

        public override void OnResume()
        {
            base.OnResume();

            AjustarLarguraDaTelaQuandoNaoEhTablet();
        }
        #endregion

        private void ImpedirCancelamentoDoUsuario()
        {
            Cancelable = false;
        }

        private void RemoverTitulo(Dialog dialog)
        {
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
        }

        private void AjustarLarguraDaTelaQuandoNaoEhTablet()
        {
            // Tablets keep the dialog's default width, while other devices stretch the window to
            // MatchParent. Attributes is assigned back because the window applies changed layout
            // parameters only when they are set.
            if (Resources.GetBoolean(Resource.Boolean.eh_tablet)) return;
            
            var window = Dialog.Window;
            var windowParams  = window.Attributes;
            windowParams.Width = ViewGroup.LayoutParams.MatchParent;
            window.Attributes = windowParams;
        }

        private void ViewModelOnFecharAtualizado(bool fechar)
        {
            // A false value does nothing. The dialog closes only when Fechar becomes true.
            if (!fechar) return;
            Dismiss();
        }

        private void ViewModelOnAoFinalizarSincronizacaoComResultado(object sender, SincronizacaoFinalizadaEventArgs e)
        {
            // Re-raised with this fragment as sender, so subscribers see the fragment rather than
            // the inner view model.
            AoFinalizarSincronizacaoComResultado?.Invoke(this, e);
        }

        private void ViewModelOnAoFinalizarSincronizacao(object sender, EventArgs e)
        {
            AoFinalizarSincronizacao?.Invoke(this, e);
        }

        private void ViewModelOnAoReiniciarAplicativo(object sender, EventArgs e)
        {
            App.ReiniciarAplicativo(Activity, false);
        }

        private void AoCancelar()
        {
            Cancelado?.Invoke();
        }

        public static SincronizacaoFragment ApresentarModoSincronizar(AppCompatActivity activity)
        {
            return Apresentar(activity, ModoDeVisualizacaoViewModel.Resumido);
        }

        public static SincronizacaoFragment ApresentarModoLogarESincronizar(AppCompatActivity activity,
            ColaboradorMulticonta colaborador)
        {
            return Apresentar(activity, ModoDeVisualizacaoViewModel.ModoLogarESincronizar(colaborador));
        }

        private static SincronizacaoFragment Apresentar(AppCompatActivity activity, ModoDeVisualizacaoViewModel visualizacao)
        {
            var transaction = activity.SupportFragmentManager.BeginTransaction();
            // Removing a dialog already shown under this tag, in the same transaction, leaves only
            // one sync dialog in the fragment manager.
            var prev = activity.SupportFragmentManager.FindFragmentByTag(DialogTag);
            if (prev != null)
            {
                transaction.Remove(prev);
            }
            // With the transaction on the back stack, popping it reverses both the removal and the
            // add.
            transaction.AddToBackStack(null);

            // This is the only path that passes metrics. The fallback in ObterOuCriarViewModel
            // builds its view model without them.
            var viewModel = new SincronizacaoAndroidViewModel(visualizacao, MetricasAndroidFactory.Make(activity));
            var dialog = new SincronizacaoFragment(viewModel);
            dialog.Show(transaction, DialogTag);

            return dialog;
        }
    }
}
