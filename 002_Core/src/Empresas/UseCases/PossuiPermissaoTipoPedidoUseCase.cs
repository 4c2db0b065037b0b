/*
 * Answers whether the current plan allows order types by building a permission entity from the
 * plan string and reading its TipoPedido flag. The factory takes the plan from the session's
 * logged-in company.
 */
using Core.Infraestrutura.Utils;

namespace Core.Empresas.UseCases
{
    public class PossuiPermissaoTipoPedidoUseCase : IPossuiPermissaoTipoPedidoUseCase
    {
        private readonly Administrativo.PermissaoEntity _permissaoEntity;

        public PossuiPermissaoTipoPedidoUseCase(string plano)
        {
            _permissaoEntity = new Administrativo.PermissaoEntity(plano);
        }

        public bool Executar() => _permissaoEntity.TipoPedido;
    }

    public static class PossuiPermissaoTipoPedidoUseCaseFactory
    {
        public static PossuiPermissaoTipoPedidoUseCase Make()
        {
            return new PossuiPermissaoTipoPedidoUseCase(Sessao.sessao.EmpresaLogada.Plano);
        }
    }
}
