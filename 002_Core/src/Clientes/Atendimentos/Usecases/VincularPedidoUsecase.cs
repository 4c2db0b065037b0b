/*
 * Links a pedido to an atendimento and returns the link id. An existing link is reused. When the
 * lookup throws AtendimentoPedidoInexistenteException, the atendimento must exist and not be
 * excluded, the pedido must exist, and both must belong to the same client before a new
 * AtendimentoPedido is saved. A failed check throws its own exception and nothing is written.
 */
using Core.Clientes.Atendimentos.Excecoes;
using Core.Infraestrutura.Exceptions;
using Core.Pedidos;

namespace Core.Clientes.Atendimentos.Usecases
{
    public static class VincularPedidoUsecase
    {
        public static int Executar(int empresaId, int atendimentoId, int pedidoId)
        {
            try
            {
                // The lookup goes through AtendimentoService and so uses the logged-in empresa,
                // while a new link is stored with the empresaId argument.
                return AtendimentoService.ObterVinculoComPedido(atendimentoId, pedidoId).ID;
            }
            catch (AtendimentoPedidoInexistenteException)
            {
                return CriarVinculo(atendimentoId, pedidoId, empresaId).ID;
            }
        }

        private static AtendimentoPedido CriarVinculo(int atendimentoId, int pedidoId, int empresaId)
        {
            // Checks run in order: atendimento, pedido, then clients. The first failure stops
            // creation before anything is saved.
            var atendimento = ObterAtendimentoValidado(empresaId, atendimentoId);
            var pedido = ObterPedidoValidado(empresaId, pedidoId);
            ValidarClientesDoAtendimentoEDoPedido(atendimento, pedido);
            return SalvarVinculo(atendimentoId, pedidoId, empresaId);
        }

        private static AtendimentoPedido SalvarVinculo(int atendimentoId, int pedidoId, int empresaId)
        {
            var atendimentoPedido = new AtendimentoPedido
            {
                AtendimentoId = atendimentoId,
                EmpresaId = empresaId,
                PedidoId = pedidoId
            };

            atendimentoPedido.Salvar();

            return atendimentoPedido;
        }

        private static Atendimento ObterAtendimentoValidado(int empresaId, int atendimentoId)
        {
            var atendimento = AtendimentoService.ObterAtendimento(atendimentoId);
            
            if (atendimento == null)
            {
                throw EntidadeInexistenteException.MakeAtendimentoInexistente(empresaId, atendimentoId);         
            }
            
            // An atendimento flagged Excluido is rejected even though it is still found by id.
            if (atendimento.Excluido)
            {
                throw EntidadeExcluidaException.MakeAtendimentoExcluido(empresaId, atendimentoId);
            }

            return atendimento;
        }

        private static Pedido ObterPedidoValidado(int empresaId, int pedidoId)
        {
            var pedido = PedidoService.ObterPedido(pedidoId);

            if (pedido == null)
            {
                throw new PedidoInexistenteException(pedidoId, empresaId);
            }

            return pedido;
        }

        private static void ValidarClientesDoAtendimentoEDoPedido(Atendimento atendimento, Pedido pedido)
        {
            // Equal client ids pass; for atendimento client 5 and pedido client 6,
            // ClienteDoPedidoDeveSerOMesmoDoAtendimentoException is thrown.
            if (atendimento.ClienteId == pedido.ClienteID)
                return;
            
            throw new ClienteDoPedidoDeveSerOMesmoDoAtendimentoException(atendimento, pedido);
        }
    }
}
