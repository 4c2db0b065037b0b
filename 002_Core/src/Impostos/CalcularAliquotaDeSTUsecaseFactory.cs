/*
 * Wires CalcularAliquotaDeSTUsecase for one account: the feature check and both ICMS ST
 * configuration lookups are scoped to contaID and share one configuration gateway, while clients
 * come from the SQLite client gateway and rounding from CamposDoProduto.St.
 */
using Core.Administrativo.RecursosBeta;
using Core.CasasDecimais;
using Core.Clientes;
using Core.Impostos.ConfiguracoesICMSST;

namespace Core.Impostos
{
    public static class CalcularAliquotaDeSTUsecaseFactory
    {
        public static CalcularAliquotaDeSTUsecase Make(int contaID)
        {
            var configuracaoICMSSTGateway = ConfiguracaoICMSSTGatewayFactory.Make(contaID);

            return new CalcularAliquotaDeSTUsecase(
                new AcessoRecursoBetaGateway(contaID).TemAcessoARecurso,
                ClienteGatewaySQLiteFactory.Make().ObterPorID,
                configuracaoICMSSTGateway.ObterConfiguracaoICMSSTPorID,
                configuracaoICMSSTGateway.ObterConfiguracaoICMSST,
                CamposDoProduto.St.Arredondar);
        }
    }
}
