/*
 * Soft-deletes every link between atendimentos and the given pedido for an empresa by setting
 * Excluido on each link.
 */
namespace Core.Clientes.Atendimentos.Usecases
{
    public static class NotificarEventoDeClienteAlteradoUsecase
    {
        public static void Executar(int empresaId, int pedidoId)
        {
            var vinculosAtendimentoPedido = AtendimentoPedidoGatewayFactory.Make().ObterVinculosComPedido(empresaId, pedidoId);

            foreach (var vinculo in vinculosAtendimentoPedido)
            {
                // Each link is flagged and saved on its own rather than removed.
                vinculo.Excluido = true;
                vinculo.Salvar();
            }
        }
    }
}
