/*
 * Creates the checker with the plan of the company logged into the session, so a logged-in company
 * must exist when this runs.
 */
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class VerificarValorMinimoCondicaoDePagamentoUsecaseFactory
    {
        public static VerificarValorMinimoCondicaoDePagamentoUsecase Make()
        {
            return new VerificarValorMinimoCondicaoDePagamentoUsecase(Sessao.sessao.EmpresaLogada.Plano);
        }
    }
}
