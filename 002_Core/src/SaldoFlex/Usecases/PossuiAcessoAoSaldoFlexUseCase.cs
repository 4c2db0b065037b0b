/*
 * Decides whether a collaborator may use flex. This needs an undeleted account, an active account
 * and a plan permission.
 */
using Core.Administrativo;
using Core.Pedidos;
using Core.Pedidos.Modelo;

namespace Core.SaldoFlex.Usecases
{
    public class PossuiAcessoAoSaldoFlexUseCase
    {
        private readonly ContaCorrenteGateway _contaCorrenteGateway;

        public PossuiAcessoAoSaldoFlexUseCase(ContaCorrenteGateway contaCorrenteGateway)
        {
            _contaCorrenteGateway = contaCorrenteGateway;
        }

        public bool Executar(int empresaID, int representadaID, int colaboradorID)
        {
            // A deleted account is filtered out and counts as missing.
            var contaCorrente = _contaCorrenteGateway.ObterContaCorrenteDoColaborador(empresaID, representadaID, colaboradorID);

            if (contaCorrente == null)
            {
                return false;
            }

            if (!contaCorrente.Ativo)
            {
                return false;
            }

            // Permission comes from the plan of the company logged into the session, not from the
            // empresaID argument.
            var permissao = new PermissaoEntity(Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.Plano);
            return permissao.SaldoFlex;
        }

        /// <summary>
        /// Virtual, so a subclass can replace the access check for order-based calls.
        /// </summary>
        public virtual bool Executar(IPedido pedido)
        {
            return Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID);
        }

        public bool Executar(ModeloPedido pedido)
        {
            return Executar(pedido.EmpresaId, pedido.Representada.Id, pedido.CriadorId);
        }
    }
}
