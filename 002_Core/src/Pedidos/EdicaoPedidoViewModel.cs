/*
 * Coordinates an order-editing screen with two child view models, duplication and
 * check-in/check-out. Their loading-dialog states are funnelled into the single Carregamento
 * property, and duplication's navigation request is relayed outward through
 * NavegarParaEdicaoPedido. Client changes modify the order first and then notify the attendance
 * service; a notification failure is logged, not rethrown.
 */
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Criacao;
using Core.Pedidos.Modelo;
using Flurl.Util;
using ReactiveUI;
using System;

namespace Core.Pedidos
{
    public class EdicaoPedidoViewModel
    {
        public const string TituloDeErroOperacaoEnviarPedidoOnlineOuPorEmail = "A operação não pode ser realizada";
        public ModeloPedido ModeloPedido { get; set; }
        public ModeloPedidoInformacoesAdicionais ModeloPedidoInformacoesAdicionais { get; set; }

        /// <summary>
        /// Both child view models are created as the object is initialized, so they already exist
        /// when the constructor wires their events.
        /// </summary>
        public CheckInCheckOutViewModel CheckInCheckOutViewModel { get; } = CheckInCheckOutViewModel.Make();
        public DuplicarPedidoViewModel DuplicarPedidoViewModel { get; } = DuplicarPedidoViewModel.Make();

        private CarregamentoDialogViewState _carregamento;
        public event Action<CarregamentoDialogViewState> CarregamentoAtualizado;
        /// <summary>
        /// The setter raises CarregamentoAtualizado on every assignment, even if the value is
        /// unchanged. Both children write here, so whichever child reported last decides the
        /// current value.
        /// </summary>
        public CarregamentoDialogViewState Carregamento
        {
            get { return _carregamento; }
            set {
                _carregamento = value;

                CarregamentoAtualizado?.Invoke(value);
            }
        }
        public EdicaoPedidoViewModel()
        {
            DuplicarPedidoViewModel.NavegarParaEdicaoDePedido += InvocarNavegarParaEdicaoDePedidoDuplicado;

            // Each child's current state is copied in before subscribing. The check-in/check-out
            // seed on the next steps overwrites this one, so the initial Carregamento comes from
            // that child.
            AoAtualizarCarregamento(DuplicarPedidoViewModel.Carregamento);

            DuplicarPedidoViewModel.CarregamentoAtualizado += AoAtualizarCarregamento;

            AoAtualizarCarregamentoDialogViewState(CheckInCheckOutViewModel.CarregamentoDialogViewState);

            CheckInCheckOutViewModel.AtualizouCarregamentoDialogViewState += AoAtualizarCarregamentoDialogViewState;
        }

        /// <summary>
        /// Raised with the id of the order produced by duplication.
        /// </summary>
        public event Action<int> NavegarParaEdicaoPedido;

        private void InvocarNavegarParaEdicaoDePedidoDuplicado(int pedidoDuplicadoId)
        {
            NavegarParaEdicaoPedido?.Invoke(pedidoDuplicadoId);
        }

        private void AoAtualizarCarregamento(CarregamentoDialogViewState carregamento)
            => Carregamento = carregamento;

        /// <summary>
        /// The order is changed before the notification, so if the notification throws, the change
        /// stays and the error only reaches the log.
        /// </summary>
        public void NotificarIntencaoDeAlterarCliente(Pedido pedido, Clientes.Cliente novoCliente)
        {
            pedido.AlterarCliente(novoCliente);

            try
            {
                AtendimentoService.NotificarEventoDeClienteAlterado(pedido.ID);
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        /// <summary>
        /// Same flow as the overload above, calling the order's parameterless AlterarCliente.
        /// </summary>
        public void NotificarIntencaoDeAlterarCliente(Pedido pedido)
        {
            pedido.AlterarCliente();

            try
            {
                AtendimentoService.NotificarEventoDeClienteAlterado(pedido.ID);
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        /// <summary>
        /// The check-in/check-out view model is passed along so the duplication flow can use it.
        /// </summary>
        public void NotificarBotaoDuplicarPedidoClicado(Pedido pedido, IDialogView dialogView)
        {
            DuplicarPedidoViewModel.NotificarIntencaoDeDuplicarPedido(pedido, dialogView, CheckInCheckOutViewModel);
        }

        /// <summary>
        /// An id of 0 returns false without querying the service. Otherwise the result is true only
        /// when the order has no open attendance.
        /// </summary>
        public bool DeveIniciarFluxoDeRegistrarMotivoDoCancelamento(int pedidoId)
        {
            if (pedidoId == 0)
                return false;

            return !AtendimentoService.PedidoPossuiAtendimentoEmAberto(pedidoId);
        }

        private void AoAtualizarCarregamentoDialogViewState(CarregamentoDialogViewState viewState)
        {
            Carregamento = viewState;
        }
    }
}
