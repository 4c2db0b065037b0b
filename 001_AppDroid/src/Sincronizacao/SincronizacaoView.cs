/*
 * Binds the synchronization screen's buttons and child views to a SincronizacaoViewModel taken
 * from the Android view model wrapper. The constructor first stores the view model, then looks up
 * the buttons and builds the header, overall progress and entity child views from its sub view
 * models. Finally it applies the current button states and subscribes to view model events. Clicks
 * are forwarded to the view model as async notifications, and view model events update button
 * visibility, the details label and the progress view. NotificarOnDestroy undoes every
 * subscription and tells the child views to clean up.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Droid.Sincronizacao;
using Google.Android.Material.Button;
using Core.Sincronizacao.UI;
using ReactiveUI;

namespace App.Droid.Sincronizacao
{
    public class SincronizacaoView
    {
        private readonly CompositeDisposable _assinaturas = new CompositeDisposable();

        private MaterialButton _cancelar;
        private MaterialButton _mostrarDetalhes;
        private View _root;
        private MaterialButton _tentarNovamente;

        /// <summary>
        /// ViewModel must be assigned before InicializarReferenciasAsViews, which reads its sub
        /// view models to build the child views.
        /// </summary>
        public SincronizacaoView(SincronizacaoAndroidViewModel viewModel, View root)
        {
            ViewModel = viewModel.ViewModel;
            InicializarReferenciasAsViews(root);
            InicializarEventos();
        }

        public SincronizacaoViewModel ViewModel { get; private set; }

        public View Root
        {
            get { return _root; }
        }

        public CabecalhoView CabecalhoView { get; private set; }

        public SincronizacaoProgressoGeralView ProgressoGeralView { get; private set; }

        public EntidadesView EntidadesView { get; private set; }

        /// <summary>
        /// Raised only after NotificarCancelarAsync completes, so listeners see a cancellation the
        /// view model has already been told about.
        /// </summary>
        public event Action? Cancelado;

        /// <summary>
        /// Click handlers must match the void EventHandler shape, so they are async void and await
        /// the view model call.
        /// </summary>
        private async void AoClicarEmMostrarDetalhes(object sender, EventArgs e)
        {
            await ViewModel.BotaoDetalhesViewModel.NotificarBotaoDetalhesClicado();
        }

        private async void AoClicarEmTentarNovamente(object sender, EventArgs e)
        {
            await ViewModel.NotificarTentarNovamenteAsync();
        }

        private async void AoClicarEmCancelar(object sender, EventArgs e)
        {
            await AoClicarEmCancelarAsync(sender, e);
        }

        /// <summary>
        /// If NotificarCancelarAsync throws, Cancelado is not raised.
        /// </summary>
        private async Task AoClicarEmCancelarAsync(object? _, EventArgs __)
        {
            await ViewModel.NotificarCancelarAsync();
            Cancelado?.Invoke();
        }

        /// <summary>
        /// The layout root is cast to ConstraintLayout, so sincronizacao_conteudo must have one at
        /// its root or the cast throws. It is inflated without attaching, so the caller must add
        /// Root to the container.
        /// </summary>
        public static SincronizacaoView Inflate(LayoutInflater inflater, ViewGroup container,
            SincronizacaoAndroidViewModel viewModel)
        {
            View rootView = inflater.Inflate(Resource.Layout.sincronizacao_conteudo, container, false);
            return new SincronizacaoView(viewModel, (AndroidX.ConstraintLayout.Widget.ConstraintLayout)rootView);
        }

        /// <summary>
        /// Removes each handler added in InicializarEventos. The view model's events hold delegates
        /// to this object, so without this the view model would keep the destroyed view reachable
        /// and keep calling into its Android views.
        /// </summary>
        public void NotificarOnDestroy()
        {
            _mostrarDetalhes.Click -= AoClicarEmMostrarDetalhes;
            _tentarNovamente.Click -= AoClicarEmTentarNovamente;
            _cancelar.Click -= AoClicarEmCancelar;

            ViewModel.AoIniciarSincronizacao -= ViewModelOnAoIniciarSincronizacao;
            ViewModel.AoFinalizarSincronizacaoComSucesso -= ViewModelOnAoFinalizarSincronizacaoComSucesso;
            ViewModel.AoFinalizarSincronizacaoComErro -= ViewModelOnAoFinalizarSincronizacaoComErro;
            ViewModel.TentarNovamenteViewModel.AoMudarVisibilidade -= AoMudarVisibilidadeDoTentarNovamente;
            ViewModel.BotaoDetalhesViewModel.LabelAtualizado -= AoLabelAtualizado;
            ViewModel.BotaoDetalhesViewModel.VisibilidadeAtualizada -= AoVisibilidadeAtualizada;
            ViewModel.CancelarViewModel.VisivelAtualizado -= AoAtualizarVisibilidadeDoBotaoCancelar;

            _assinaturas.Dispose();
            CabecalhoView.NotificarOnDestroy();
            ProgressoGeralView.NotificarOnDestroy();
            EntidadesView.NotificarOnDestroy();
        }

        private void InicializarReferenciasAsViews(View rootView)
        {
            _root = rootView;
            _mostrarDetalhes = _root.FindViewById<MaterialButton>(Resource.Id.sincronizacao_mostrar_detalhes);
            _tentarNovamente = _root.FindViewById<MaterialButton>(Resource.Id.sincronizacao_tentar_novamente);
            _cancelar = _root.FindViewById<MaterialButton>(Resource.Id.sincronizacao_botao_cancelar);

            CabecalhoView = new CabecalhoView(ViewModel.CabecalhoViewModel, _root);
            ProgressoGeralView = new SincronizacaoProgressoGeralView(ViewModel.SincronizacaoProgressoGeralViewModel,
                _root);
            EntidadesView = new EntidadesView(ViewModel.EntidadesViewModel, _root);
        }

        /// <summary>
        /// Current view model values are applied before subscribing, so the buttons start in the
        /// right state even if no change event ever fires.
        /// </summary>
        private void InicializarEventos()
        {
            AtribuirVisibilidadeDoTentarNovamente(ViewModel.TentarNovamenteViewModel.Visivel);
            AoLabelAtualizado(ViewModel.BotaoDetalhesViewModel.Label);
            AoVisibilidadeAtualizada(ViewModel.BotaoDetalhesViewModel.Visivel);
            AoAtualizarVisibilidadeDoBotaoCancelar(ViewModel.CancelarViewModel.Visivel);

            _mostrarDetalhes.Click += AoClicarEmMostrarDetalhes;
            _tentarNovamente.Click += AoClicarEmTentarNovamente;
            _cancelar.Click += AoClicarEmCancelar;

            ViewModel.AoIniciarSincronizacao += ViewModelOnAoIniciarSincronizacao;
            ViewModel.AoFinalizarSincronizacaoComSucesso += ViewModelOnAoFinalizarSincronizacaoComSucesso;
            ViewModel.AoFinalizarSincronizacaoComErro += ViewModelOnAoFinalizarSincronizacaoComErro;
            ViewModel.TentarNovamenteViewModel.AoMudarVisibilidade += AoMudarVisibilidadeDoTentarNovamente;
            ViewModel.BotaoDetalhesViewModel.LabelAtualizado += AoLabelAtualizado;
            ViewModel.BotaoDetalhesViewModel.VisibilidadeAtualizada += AoVisibilidadeAtualizada;
            ViewModel.CancelarViewModel.VisivelAtualizado += AoAtualizarVisibilidadeDoBotaoCancelar;
        }

        /// <summary>
        /// The three sync lifecycle handlers move the overall progress view to error, success or
        /// in-progress respectively.
        /// </summary>
        private void ViewModelOnAoFinalizarSincronizacaoComErro(object? _, EventArgs __)
        {
            ProgressoGeralView.NotificarErro();
        }

        private void ViewModelOnAoFinalizarSincronizacaoComSucesso(object? _, EventArgs __)
        {
            ProgressoGeralView.NotificarSucesso();
        }

        private void ViewModelOnAoIniciarSincronizacao(object? _, EventArgs __)
        {
            ProgressoGeralView.NotificarEmAndamento();
        }

        private void AoMudarVisibilidadeDoTentarNovamente(object? _, bool visibilidade)
        {
            AtribuirVisibilidadeDoTentarNovamente(visibilidade);
        }

        private void AtribuirVisibilidadeDoTentarNovamente(bool visibilidade)
        {
            // Uses Gone rather than Invisible, so a hidden button also gives up its layout space;
            // the same holds for the other two buttons.
            _tentarNovamente.Visibility = visibilidade ? ViewStates.Visible : ViewStates.Gone;
        }

        private void AoLabelAtualizado(string label)
        {
            _mostrarDetalhes.Text = label;
        }

        private void AoVisibilidadeAtualizada(bool visivel)
        {
            _mostrarDetalhes.Visibility = visivel ? ViewStates.Visible : ViewStates.Gone;
        }

        private void AoAtualizarVisibilidadeDoBotaoCancelar(bool visivel)
        {
            _cancelar.Visibility = visivel ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
