/*
 * Runs the duplicate-order service calls off the calling thread through AppTask.Run and returns
 * the new order's ID. Linking to an attendance first duplicates the order, then resolves the
 * attendance ID from the check-in and links the new order to it, awaiting each step in turn.
 * Instances come only from Make, since the constructor is private.
 */
using System.Threading.Tasks;
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.Threading.Tasks;

namespace Core.Pedidos.Criacao
{
    public class DuplicarPedidoController
    {
        private DuplicarPedidoController() { }
        public async Task<bool> DeveFazerCheckInParaDuplicarPedido()
        {
            return await AppTask.Run(CheckInCheckOutService.EhObrigatorio);
        }

        public async Task<bool> PossuiAcessoAoRecursoDeCheckInCheckOutAsync()
        {
            return await AppTask.Run(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut);
        }

        public async Task<bool> PossuiAcessoAoRecursoAsync()
        {
            // Feature access here is the same check-in/check-out access test as above.
            return await PossuiAcessoAoRecursoDeCheckInCheckOutAsync();
        }

        public async Task<int> DuplicarPedidoAsync(int pedidoId)
        {
            // Returns only the ID of the order that the service built.
            return (await AppTask.Run(() => PedidoService.DuplicarPedido(pedidoId))).ID;
        }

        public async Task<int> DuplicarPedidoEVincularAtendimentoAsync(int pedidoId, int checkInId)
        {
            int novoPedidoId = await DuplicarPedidoAsync(pedidoId);

            await VincularAtendimentoAoPedidoAsync(novoPedidoId, checkInId);

            return novoPedidoId;
        }

        public static DuplicarPedidoController Make()
        {
            return new DuplicarPedidoController();
        }

        private static async Task VincularAtendimentoAoPedidoAsync(int pedidoId, int checkInId)
        {
            // The attendance lookup must finish before linking, because its ID is the link's
            // input.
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
