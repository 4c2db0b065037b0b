/*
 * Data access for flex accounts built on the generic gateway: a lookup by the three owner keys and
 * an in-place SQL increment of the stored balance.
 */
using System.Linq.Expressions;
using Core.Infraestrutura.Database;
using Core.Pedidos;

namespace Core.SaldoFlex
{
    public class ContaCorrenteGateway : Gateway<ContaCorrente>
    {
        public static ContaCorrenteGateway Make()
        {
            return new ContaCorrenteGateway();
        }

        /// <summary>
        /// Matches only rows not flagged Excluido; callers treat a null result as "no account".
        /// </summary>
        public virtual ContaCorrente ObterContaCorrenteDoColaborador(int empresaId, int representadaId, int colaboradorId)
        {
            return Obter(c => c.Excluido == false &&
                              c.EmpresaId == empresaId &&
                              c.RepresentadaId == representadaId &&
                              c.ColaboradorId == colaboradorId);
        }

        /// <summary>
        /// Adds saldoDoPedido to saldo_atual in a single UPDATE, so a negative value debits; e.g.
        /// 100 plus -30 leaves 70. If no undeleted row matches, nothing changes.
        /// </summary>
        public virtual void IncrementarSaldo(int empresaId, int representadaId, int colaboradorId, decimal saldoDoPedido)
        {
            // Element order must follow the four ? placeholders: the increment first, then
            // company, represented firm and collaborator.
            object[] args =
            {
                saldoDoPedido,
                empresaId,
                representadaId,
                colaboradorId
            };
            
            var sql = $"UPDATE conta_corrente SET saldo_atual = saldo_atual + ? " +
                      $"WHERE excluido = 0 " +
                      $"AND empresa_id = ? " +
                      $"AND representada_id = ? " +
                      $"AND colaborador_id = ?";

            Executar(sql, args);
        }
    }
}
