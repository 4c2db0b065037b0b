using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;

namespace Core.Clientes.Atendimentos.Usecases
{
    public static class ObterIdsDosAtendimentosVinculadosAoPedidoParaSincronizacaoUsecase
    {
        public static List<int> Executar(int empresaId, int pedidoId)
        {
            // O atendimento só é sincronizado a primeira vez se ele estiver vinculado a um pedido / servicos.
            // Não tem como tentar ver se o atendimento é realizado offline antes de tudo, porque tentaríamos
            // ler esses dados do online. Então filtramos por atendimentos vinculados a esse pedido agora e
            // trabalhamos com esses atendimentos.
            var atendimentosDoPedido = AtendimentoService.ObterIdsDosAtendimentosVinculadosAoPedido(pedidoId);
            // Visits linked to the order that have not received an online id are dropped, as are
            // ids whose visit no longer exists locally.
            var atendimentosComIdDoOnline = ObterAtendimentosComIdDoOnline(atendimentosDoPedido);
            return atendimentosComIdDoOnline;
        }

        private static List<int> ObterAtendimentosComIdDoOnline(List<int> atendimentosDoPedido)
        {
            var atendimentosPedidosComIdDoOnline = atendimentosDoPedido
                .Where(atendimentoId => EhAtendimentoComIdDoOnline(atendimentoId))
                .ToList();

            return atendimentosPedidosComIdDoOnline;
        }

        private static bool EhAtendimentoComIdDoOnline(int atendimentoId)
        {
            var atendimento = AtendimentoService.ObterAtendimento(atendimentoId);
            if (atendimento == null)
                return false;
            
            return atendimento.EhModelComIdOnline();
        }
    }
}
