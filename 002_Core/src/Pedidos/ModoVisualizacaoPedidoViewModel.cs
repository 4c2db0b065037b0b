/*
 * Backs the order view screen and combines two child view models. It mirrors the loading state of
 * both duplication and check-in/check-out into one Carregamento property. When duplication
 * finishes, it loads the new order and builds navigation arguments that flag dropped products or
 * clients. The arguments are stored until the view confirms it navigated.
 */
using System;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.UI;
using Core.Pedidos.Criacao;

namespace Core.Pedidos
{
    public class ModoVisualizacaoPedidoViewModel
    {
        public event Action<NavegarParaEdicaoDePedidoDuplicadoEventArgs> NavegarParaEdicaoDePedidoDuplicado;
        public CheckInCheckOutViewModel CheckInCheckOutViewModel { get; } = CheckInCheckOutViewModel.Make();

        public DuplicarPedidoViewModel DuplicarPedidoViewModel { get; } = DuplicarPedidoViewModel.Make();

        public ModoVisualizacaoPedidoViewModel()
        {
            DuplicarPedidoViewModel.NavegarParaEdicaoDePedido += InvocarNavegarParaEdicaoDePedidoDuplicado;
            
            // Copies the current state before subscribing so Carregamento starts in sync; Carregar
            // has no subscribers yet, so this first set raises nothing outside.
            AoAtualizarCarregamento(DuplicarPedidoViewModel.Carregamento);
            DuplicarPedidoViewModel.CarregamentoAtualizado += AoAtualizarCarregamento;
            
            // Both children write the same Carregamento, so the most recent update from either one
            // wins.
            AoAtualizarCarregamentoDialogViewState(CheckInCheckOutViewModel.CarregamentoDialogViewState);
            CheckInCheckOutViewModel.AtualizouCarregamentoDialogViewState += AoAtualizarCarregamentoDialogViewState;
        }
        
        private CarregamentoDialogViewState _carregamento;

        public Pedido PedidoEmVisualizacao { get; set; }

        public event Action<CarregamentoDialogViewState> Carregar;
        
        public CarregamentoDialogViewState Carregamento
        {
            get => _carregamento;
            private set
            {
                _carregamento = value;
                // Raised on every assignment, including repeats of the same state.
                Carregar?.Invoke(value);
            }
        }
        
        public void NotificarBotaoDuplicarPedidoClicado(IDialogView dialogView)
        {
            // Passes the check-in view model so duplication can use the same instance shown on
            // this screen.
            DuplicarPedidoViewModel.NotificarIntencaoDeDuplicarPedido(PedidoEmVisualizacao, dialogView, CheckInCheckOutViewModel);
        }
        
        public NavegarParaEdicaoDePedidoDuplicadoEventArgs ArgumentoEdicaoDePedidoDuplicado { get; private set; }

        private void InvocarNavegarParaEdicaoDePedidoDuplicado(int pedidoDuplicadoId)
        {
            var pedidoDuplicado = PedidoService.ObterPedido(pedidoDuplicadoId);
            var argumento = ObterArgumentosParaNavegarParaEdicaoDePedido(PedidoEmVisualizacao, pedidoDuplicado);
            // Kept in a property so a view that was not listening when the event fired can still
            // read the arguments and navigate.
            ArgumentoEdicaoDePedidoDuplicado = argumento;
            
            NavegarParaEdicaoDePedidoDuplicado?.Invoke(argumento);
        }

        public void FoiNavegadoParaEdicaoDePedidoDuplicado()
        {
            // Clearing here keeps a later view from navigating twice to the same duplicate.
            ArgumentoEdicaoDePedidoDuplicado = null;
        }

        private void AoAtualizarCarregamento(CarregamentoDialogViewState carregamento)
        {
            Carregamento = carregamento;
        }

        private static NavegarParaEdicaoDePedidoDuplicadoEventArgs ObterArgumentosParaNavegarParaEdicaoDePedido(
            Pedido pedidoOriginal,
            Pedido pedidoDuplicado)
        {
            return new NavegarParaEdicaoDePedidoDuplicadoEventArgs(pedidoDuplicado.ID)
            {
                ExisteProdutosExcluidosNaoCopiados = pedidoDuplicado.Itens.Count < pedidoOriginal.Itens.Count,
                ExisteClienteExcluidoNaoCopiado = pedidoDuplicado.ClienteID == 0
            };
        }

        private void AoAtualizarCarregamentoDialogViewState(CarregamentoDialogViewState viewState)
        {
            Carregamento = viewState;
        }
    }
}
