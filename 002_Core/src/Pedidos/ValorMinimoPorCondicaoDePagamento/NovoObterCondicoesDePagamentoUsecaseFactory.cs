/*
 * Builds the condition listing for one account from the accessible-conditions use case and the
 * SQLite gateway. The parameterless overload takes the account ID and plan from the company logged
 * into the session.
 */
using Core.CondicoesDePagamento;
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class NovoObterCondicoesDePagamentoUsecaseFactory
    {
        public static INovoObterCondicoesDePagamentoUsecase Make()
        {
            return Make(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.EmpresaLogada.Plano);
        }

        public static INovoObterCondicoesDePagamentoUsecase Make(int contaID, string plano)
        {
            return new NovoObterCondicoesDePagamentoUsecase(ObterCondicoesPagamentoAcessiveisAoClienteUsecaseFactory.Make(contaID, plano), CondicaoPagamentoSQLiteGatewayFactory.Make(contaID));
        }
    }
}
