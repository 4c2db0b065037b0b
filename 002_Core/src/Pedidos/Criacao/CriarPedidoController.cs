/*
 * Async entry points that the UI uses to create orders; each service call runs through AppTask.Run
 * and is awaited. CriarPedidoEVincularAtendimentoAsync runs creation and linking in sequence,
 * because linking needs the new order's ID.
 */
using System.Threading.Tasks;
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.Threading.Tasks;

namespace Core.Pedidos.Criacao
{
    public class CriarPedidoController
    {
        public async Task<bool> DeveFazerCheckInParaIniciarPedido()
        {
            return await AppTask.Run(CheckInCheckOutService.EhObrigatorio);
        }

        public async Task<bool> PossuiAcessoAoRecursoDeCheckInCheckOutAsync()
        {
            return await AppTask.Run(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut);
        }
        
        public async Task<int> CriarPedidoAsync(int clienteId)
        {
            var pedido = await AppTask.Run(() =>
            {
                return PedidoService.CriarPedido(clienteId);
            }); 

            // Only the ID leaves this method; callers never get the Pedido itself.
            return pedido.ID;
        }
        
        /// <summary>
        /// Creation finishes before linking starts, so if linking throws the order already exists;
        /// nothing here removes it.
        /// </summary>
        public async Task<int> CriarPedidoEVincularAtendimentoAsync(int clienteId, int checkInId)
        {
            var pedidoId = await CriarPedidoAsync(clienteId);
            await VincularAtendimentoAoPedidoAsync(pedidoId, checkInId);
            return pedidoId;
        }

        /// <summary>
        /// Makes two sequential calls: the first looks up the attendance ID for the check-in, and
        /// the second links that attendance to the order.
        /// </summary>
        private static async Task VincularAtendimentoAoPedidoAsync(int pedidoId, int checkInId)
        {
            var atendimentoId = await AppTask.Run(() =>
            {
                return CheckInCheckOutService.ObterAtendimentoId(checkInId);
            });
            
            await AppTask.Run(() =>
            {
                return AtendimentoService.VincularPedido(atendimentoId, pedidoId);
            });
        }
    }
}
