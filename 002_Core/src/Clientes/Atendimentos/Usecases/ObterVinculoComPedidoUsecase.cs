/*
 * Looks up one atendimento–pedido link for an empresa and turns a missing link into
 * AtendimentoPedidoInexistenteException. VincularPedidoUsecase relies on that exception to decide
 * when to create a link.
 */
namespace Core.Clientes.Atendimentos.Usecases
{
    public static class ObterVinculoComPedidoUsecase
    {
        public static AtendimentoPedido Executar(int empresaId, int atendimentoId, int pedidoId)
        {
            var vinculo = new AtendimentoPedidoGatewaySQLite().ObterVinculoComPedido(empresaId, atendimentoId, pedidoId);

            if (vinculo == null)
            {
                throw new AtendimentoPedidoInexistenteException(empresaId, atendimentoId, pedidoId);
            }

            return vinculo;
        }
    }
}
