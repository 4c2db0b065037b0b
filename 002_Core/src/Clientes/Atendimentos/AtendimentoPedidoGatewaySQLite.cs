/*
 * Queries and updates the links between attendances and orders. Every query is scoped to one
 * company. The read methods skip links marked Excluido and return either the ids from one side of
 * the link or whole link rows. Code outside the assembly obtains the gateway through the factory,
 * since the constructor is internal.
 */
using Core.Infraestrutura.Database;
using System.Linq;
using System.Collections.Generic;

namespace Core.Clientes.Atendimentos
{
    public static class AtendimentoPedidoGatewayFactory
    {
        public static AtendimentoPedidoGatewaySQLite Make() => new AtendimentoPedidoGatewaySQLite();
    }

    public class AtendimentoPedidoGatewaySQLite : Gateway<AtendimentoPedido>
    {
        internal AtendimentoPedidoGatewaySQLite() : base() { }
       

        /// <summary>
        /// Duplicate ids are kept if the same pair was linked more than once, because no Distinct
        /// is applied.
        /// </summary>
        public List<int> ObterAtendimentosVinculadosAoPedido(int empresaId, int pedidoId)
        {
            return Filtrar(vinculo => vinculo.EmpresaId == empresaId && vinculo.PedidoId == pedidoId && vinculo.Excluido == false)
                    .Select(vinculo => vinculo.AtendimentoId)
                    .ToList();
        }

        public List<int> ObterPedidosVinculados(int empresaId, int atendimentoId)
        {
            return Filtrar(vinculo => vinculo.EmpresaId == empresaId && vinculo.AtendimentoId == atendimentoId && vinculo.Excluido == false)
                   .Select(vinculo => vinculo.PedidoId)
                   .ToList();
        }

        /// <summary>
        /// Returns the single active link for this attendance and order through the base Obter.
        /// </summary>
        public AtendimentoPedido ObterVinculoComPedido(int empresaId, int atendimentoId, int pedidoId)
        {
            return Obter(vinculo => vinculo.EmpresaId == empresaId && vinculo.AtendimentoId == atendimentoId && 
                                    vinculo.PedidoId == pedidoId && vinculo.Excluido == false);
        }

        public List<AtendimentoPedido> ObterVinculosComPedido(int empresaId, int pedidoId)
        {
            return Filtrar(vinculo => vinculo.EmpresaId == empresaId && vinculo.PedidoId == pedidoId && vinculo.Excluido == false);
        }

        /// <summary>
        /// Rewrites every link in the company that points at the offline order id so it points at
        /// the online id. Deleted links are rewritten too, because excluido is not checked.
        /// </summary>
        public void TrocarIdDoPedidoOfflinePeloOnline(int empresaId, int pedidoIdOffline, int pedidoIdOnline)
        {
            var consultaSql = @"
            UPDATE clientes_atendimentopedido 
            SET pedido_id = ?
            WHERE 
                    empresa_id = ?
                AND pedido_id = ?
            ";

            // The positional ? placeholders are bound in array order: the new id, then the
            // company, then the old id.
            var consultaParams = new object[] { pedidoIdOnline, empresaId, pedidoIdOffline };
            Executar(consultaSql, consultaParams);
        }
    }
}
