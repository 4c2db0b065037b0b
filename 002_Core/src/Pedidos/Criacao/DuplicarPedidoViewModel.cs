/*
 * Drives the duplicate-order action for an existing order. It points the check-in state at the
 * order's client and runs the check-in step when the feature is available and required. It then
 * shows a loading dialog, duplicates the order and raises navigation to the new order, followed by
 * a completion message about the original. The copy is linked to the active check-in's attendance
 * only when the feature is available, a check-in is open and its client matches the order's
 * client. Errors are logged and shown, and the loading state is hidden on every exit.
 */
using System;
using System.Threading.Tasks;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.Criacao
{
    public class DuplicarPedidoViewModel
    {
        private CarregamentoDialogViewState _carregamento;
        private readonly DuplicarPedidoController _controller;
        private readonly PedidoPresenter _pedidoPresenter;

        public DuplicarPedidoViewModel(DuplicarPedidoController controller)
        {
            _controller = controller;
            _pedidoPresenter = new PedidoPresenter();
        }

        public event Action<int> NavegarParaEdicaoDePedido;
        public event Action<string> MensagemDaConclusaoDaDuplicacao;
        public event Action<CarregamentoDialogViewState> CarregamentoAtualizado;

        /// <summary>
        /// Each set raises CarregamentoAtualizado, even when the value is unchanged.
        /// </summary>
        public CarregamentoDialogViewState Carregamento
        {
            get => _carregamento;
            set
            {
                _carregamento = value;
                CarregamentoAtualizado?.Invoke(value);
            }
        }

        public void NotificarIntencaoDeDuplicarPedido(
            Pedido pedido,
            IDialogView dialog,
            CheckInCheckOutViewModel checkInCheckOutViewModel
        )
        {
            // Starts the async flow without awaiting it; the caller gets no completion signal, and
            // failures are handled inside that flow.
            NotificarIntencaoDeDuplicarPedidoAsync(pedido, dialog, checkInCheckOutViewModel);
        }

        public async Task NotificarIntencaoDeDuplicarPedidoAsync(
            Pedido pedido,
            IDialogView dialog,
            CheckInCheckOutViewModel checkInCheckOutViewModel
        )
        {
            try
            {
                if (!await ValidarCheckIn(pedido.ClienteID, dialog, checkInCheckOutViewModel))
                {
                    return;
                }

                // Shown only after check-in validation, so no loading dialog appears while the
                // check-in dialog is open.
                ExibirCarregamento(pedido);

                var pedidoId = await DuplicarPedidoAsync(pedido, checkInCheckOutViewModel);

                // Navigation to the new order is raised before the completion message, which
                // describes the original order.
                InvocarNavegarParaEdicaoDePedido(pedidoId);

                ExibirMensagemDaConclusaoDaDuplicacao(pedido);
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
                await IDialogViewNotificarExcecao.NotificarExcecao(dialog, ex);
            }
            finally
            {
                EsconderCarregamento();
            }
        }

        private async Task<int> DuplicarPedidoAsync(Pedido pedido, CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            if (await DeveVincularPedidoAoAtendimentoAsync(pedido, checkInCheckOutViewModel))
            {
                return await DuplicarPedidoEVincularAtendimentoAsync(pedido, checkInCheckOutViewModel);
            }

            return await _controller.DuplicarPedidoAsync(pedido.ID);
        }

        private async Task<int> DuplicarPedidoEVincularAtendimentoAsync(Pedido pedido, CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            var checkInId = checkInCheckOutViewModel.ObterCheckInAtivo();

            if (!checkInId.HasValue)
            {
                // Thrown when a check-in is reported open but no active ID is found; the catch
                // above logs it and shows it in the dialog.
                throw new Exception("Não foi encontrado um Check-In válido para vincular ao Pedido");
            }

            return await _controller.DuplicarPedidoEVincularAtendimentoAsync(pedido.ID, checkInId.Value);
        }

        private async Task<bool> DeveVincularPedidoAoAtendimentoAsync(Pedido pedido, CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            if (!await _controller.PossuiAcessoAoRecursoDeCheckInCheckOutAsync())
            {
                return false;
            }

            if(!checkInCheckOutViewModel.IsCheckedIn)
            {
                return false;
            }

            // For example, when the order belongs to client 7 while client 9 is checked in, the
            // copy is made without a link.
            if(ClienteDoPedidoEhDiferenteDoCheckIn(pedido, checkInCheckOutViewModel))
            {
                return false;
            }

            return true;
        }

        private bool ClienteDoPedidoEhDiferenteDoCheckIn(Pedido pedido, CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            return pedido.ClienteID != checkInCheckOutViewModel.ClienteEmCheckInId;
        }

        private void ExibirMensagemDaConclusaoDaDuplicacao(Pedido pedidoOriginal)
        {
            MensagemDaConclusaoDaDuplicacao?.Invoke(_pedidoPresenter.ObterMensagemDaConclusaoDaDuplicacao(pedidoOriginal));
        }

        private async Task<bool> ValidarCheckIn(int clienteDoPedidoId, IDialogView dialog, CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            // Done first so that the check-in state and the dialog's flags refer to the order's
            // client.
            checkInCheckOutViewModel.AtribuirClienteEmExibicao(clienteDoPedidoId);

            // Without access to the check-in feature, or when check-in is not required,
            // duplication proceeds with no dialog.
            if (!await _controller.PossuiAcessoAoRecursoAsync())
            {
                return true;
            }

            if (!await _controller.DeveFazerCheckInParaDuplicarPedido())
            {
                return true;
            }

            var presenter = new DuplicarPedidoCheckInCheckOutDialogPresenter(dialog, checkInCheckOutViewModel.PossuiOutroClienteEmCheckIn);

            await checkInCheckOutViewModel.NotificarIntencaoDeCheckInAsync(presenter);

            // The copy goes ahead only if the order's client is checked in once the dialog flow
            // ends.
            return checkInCheckOutViewModel.ClienteEmExibicaoJaEstaEmCheckIn;
        }

        private void ExibirCarregamento(Pedido pedido)
        {
            // The presenter builds the loading message from the original order.
            var carregamento = new CarregamentoDialogViewState(true, _pedidoPresenter.ObterMensagemDoInicioDaDuplicacao(pedido));

            Carregamento = carregamento;
        }

        private void EsconderCarregamento()
        {
            // If an exit happens before ExibirCarregamento, _carregamento is still the default
            // (hidden) state, a struct, so this only sends a hidden state again.
            Carregamento = _carregamento.Copiar(ehVisivel: false);
        }

        private void InvocarNavegarParaEdicaoDePedido(int pedidoId)
        {
            NavegarParaEdicaoDePedido?.Invoke(pedidoId);
        }

        /// <summary>
        /// Wires a view model to a new controller from the controller's factory.
        /// </summary>
        public static DuplicarPedidoViewModel Make()
        {
            return new DuplicarPedidoViewModel(DuplicarPedidoController.Make());
        }
    }
}
