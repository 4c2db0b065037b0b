/*
 * Android-side view model for client details that wraps a core DetalheClienteViewModel and exposes
 * Android wrappers for check-in/check-out, order creation and the register-attendance card button.
 * The constructor connects check-in/check-out state to shared loading and success dialog view
 * models, and passes the negated blocked flag to CriarPedidoAndroidViewModel. The client to show
 * is assigned later, through AtribuirClienteEmExibicao.
 */
using AndroidX.Lifecycle;
using App.Droid.Clientes.Atendimentos.CheckInCheckOuts;
using App.Droid.Pedidos.Criacao;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Navegacao;
using Core.Agenda.UI;
using Core.Clientes;
using Core.Clientes.Atendimentos.UI;

namespace App.Droid.Clientes
{
    public class DetalheClienteAndroidViewModel : ViewModel
    {
        public CarregandoDialogAndroidViewModel CarregandoDialogViewModel { get; } = 
            CarregandoDialogAndroidViewModel.Make();
        public SucessoDialogViewModel SucessoDialogViewModel { get; } = new SucessoDialogViewModel();
        public NavegacaoParaActivityService<EdicaoResultadoAtendimentoParametros> NavegarParaEdicaoResultadoAtendimento { get; } =
            new NavegacaoParaActivityService<EdicaoResultadoAtendimentoParametros>();
        public CheckInCheckOutAndroidViewModel CheckInCheckOutViewModel { get; }
        public CriarPedidoAndroidViewModel CriarPedidoViewModel { get; }
        public CardButtonAndroidViewModel RegistrarAtendimento { get; }

        public DetalheClienteViewModel ViewModelCore { get; }
        public FluxoParaRegistrarResultadoDoAtendimento FluxoParaRegistrarResultadoDoAtendimento { get; }

        public DetalheClienteAndroidViewModel(bool clienteBloqueado)
        {
            // The flow receives the navigation service so that registering an attendance result
            // can open the editing activity through it.
            FluxoParaRegistrarResultadoDoAtendimento = new FluxoParaRegistrarResultadoDoAtendimento(NavegarParaEdicaoResultadoAtendimento);
            // The core view model is built first because the check-in and order wrappers below
            // take its child view models.
            ViewModelCore = new DetalheClienteViewModel(null, FluxoParaRegistrarResultadoDoAtendimento);
            CheckInCheckOutViewModel = new CheckInCheckOutAndroidViewModel(ViewModelCore.CheckInCheckOutViewModel);
            CriarPedidoViewModel = new CriarPedidoAndroidViewModel(ViewModelCore.CriarPedidoViewModel, !clienteBloqueado);

            // ObserveForever attaches without a lifecycle owner, so this observer stays registered
            // as long as the LiveData keeps it.
            CheckInCheckOutViewModel.CarregamentoDialogViewState.ObserveForever(
                LiveDataObserverFactory.CreateLiveDataHolderObserver<Core.Infraestrutura.UI.CarregamentoDialogViewState>(state => 
                    CarregandoDialogViewModel.Atualizar(state)));

            // Applies the current success state once before subscribing, so the dialog starts in
            // sync and then follows each later change.
            SucessoDialogViewModel.Atualizar(CheckInCheckOutViewModel.ViewModel.SucessoDialogViewState);
            CheckInCheckOutViewModel.ViewModel.AtualizouSucessoDialogViewState += SucessoDialogViewModel.Atualizar;

            RegistrarAtendimento = new CardButtonAndroidViewModel {
                ViewModelCore = ViewModelCore.RegistrarAtendimento,
                Icone = Resource.Drawable.ic_check_box_white_24dp,
                CorDoIcone = CardButtonView.CorDoIconePadrao
            };
        }

        /// <summary>
        /// Delegates to the core view model, which the Android wrappers read from.
        /// </summary>
        public void AtribuirClienteEmExibicao(int clienteId)
        {
            ViewModelCore.AtribuirClienteEmExibicao(clienteId);
        }
    }
}
