/*
 * Drives the client detail screen by combining order creation with check-in and check-out.
 * Creating an order navigates to its editing and marks a pending decision. When the screen is
 * reopened, the client is checked out first if checked in, and the order list opens only once
 * check-out succeeds. Otherwise the order list opens at once. Navigation happens by setting the
 * *Args properties, whose setters invoke the navigation actions.
 */
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Clientes.Atendimentos.UI;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Criacao;
using System;
using System.Threading.Tasks;

namespace Core.Clientes
{
    public class DetalheClienteViewModel
    {
        public const string TituloAbaDeAtendimentos = "Atendimentos";

        public CriarPedidoViewModel CriarPedidoViewModel { get; }
            = new CriarPedidoViewModel();

        public CardButtonViewModel RegistrarAtendimento { get; }
            = new CardButtonViewModel();

        private int? _navegarParaEdicaoPedidoArgs;
        
        private bool _navegarParaListagemPedidosArgs;

        /// <summary>
        /// Set when an order is created and cleared after each decision attempt. This makes a
        /// reopening without a new order skip the decision.
        /// </summary>
        private bool _deveDecidirEntreNevagarParaListagemPedidosOuPermanecerEmDetalheCliente;

        /// <summary>
        /// Invoked from the NavegarParaEdicaoPedidoArgs setter. If no handler is attached, nothing
        /// navigates.
        /// </summary>
        public Action<int> NavegarParaEdicaoPedido;

        public Action NavegarParaListagemPedidos;

        public DetalheClienteViewModel(
            CheckInCheckOutController checkInCheckOutController = null,
            FluxoParaRegistrarResultadoDoAtendimento fluxoParaRegistrarResultadoDoAtendimento = null)
        {
            CriarPedidoViewModel.PedidoCriado += AoCriarPedido;

            // When no controller is supplied, the factory provides a default one.
            checkInCheckOutController ??= CheckInCheckOutControllerFactory.Make();
            CheckInCheckOutViewModel = new CheckInCheckOutViewModel(
                checkInCheckOutController, fluxoParaRegistrarResultadoDoAtendimento);

            RegistrarAtendimento.Texto = "Registrar\nAtendimento";
        }

        public CheckInCheckOutViewModel CheckInCheckOutViewModel { get; }

        public int? NavegarParaEdicaoPedidoArgs
        {
            get => _navegarParaEdicaoPedidoArgs;
            set
            {
                _navegarParaEdicaoPedidoArgs = value;
                // Null only stores the value. Each non-null assignment navigates, even when it
                // repeats the same ID.
                if (value != null)
                {
                    NavegarParaEdicaoPedido?.Invoke(value.Value);
                }
            }
        }

        public bool NavegarParaListagemPedidosArgs
        {
            get => _navegarParaListagemPedidosArgs;
            set
            {
                _navegarParaListagemPedidosArgs = value;
                // False only stores the value. True navigates on every assignment.
                if (value)
                {
                    NavegarParaListagemPedidos?.Invoke();
                }
            }
        }

        /// <summary>
        /// Both child view models must refer to the same client.
        /// </summary>
        public void AtribuirClienteEmExibicao(int clienteId)
        {
            CheckInCheckOutViewModel.AtribuirClienteEmExibicao(clienteId);
            CriarPedidoViewModel.AtribuirClienteEmExibicao(clienteId);
        }

        public async Task NotificarTelaReaberta(IDialogView dialogView)
        {
            // The check-in view model is notified before the decision runs.
            CheckInCheckOutViewModel.NotificarTelaReaberta();
            await DecidirEntreNavegarParaListagemPedidosOuPermanecerEmDetalheCliente(dialogView);
        }

        private void AoCriarPedido(int pedidoId)
        {
            _deveDecidirEntreNevagarParaListagemPedidosOuPermanecerEmDetalheCliente = true;
            NavegarParaEdicaoPedidoArgs = pedidoId;
        }

        private async Task DecidirEntreNavegarParaListagemPedidosOuPermanecerEmDetalheCliente(
            IDialogView dialogView)
        {
            if (_deveDecidirEntreNevagarParaListagemPedidosOuPermanecerEmDetalheCliente == false)
            {
                return;
            }

            try
            {
                // A client still checked in is checked out first. In that case the list opens only
                // if the check-out goes through.
                if (CheckInCheckOutViewModel.IsCheckedIn)
                {
                    await FazerCheckOutESeSucessoEntaoNavegarParaListagemPedidos(dialogView);
                    return;
                }

                NavegarParaListagemPedidosArgs = true;
            }
            catch (Exception exptn)
            {
                // Errors are logged and shown in the dialog, and no navigation happens.
                DevLogGateway.LogarErro(exptn);
                await dialogView.NotificarExcecao(exptn);
            }
            finally
            {
                // Cleared even after an error, so the next reopening does not retry.
                _deveDecidirEntreNevagarParaListagemPedidosOuPermanecerEmDetalheCliente = false;
            }
        }

        private async Task FazerCheckOutESeSucessoEntaoNavegarParaListagemPedidos(
            IDialogView dialogView)
        {
            var checkOutPresenter = new DetalheClienteCheckOutAoFinalizarPedidoDialogPresenter(
                dialogView, possuiOutroClienteEmCheckIn: false);

            await CheckInCheckOutViewModel.NotificarIntencaoDeCheckOutAsync(checkOutPresenter);

            // Still checked in means the check-out did not complete, so the screen stays on client
            // detail.
            if (CheckInCheckOutViewModel.IsCheckedIn)
            {
                return;
            }

            NavegarParaListagemPedidosArgs = true;
        }
    }
}
