
/*
 * Decides whether adding an item must be blocked because its profitability is rated bad. Four
 * conditions are chained with short-circuit &&: a configuration ID is present, the user may see
 * profitability, that configuration exists for the account, is not disabled and has blocking on,
 * and the rating is Ruim. Because of this order, the gateway is queried only after the ID and
 * permission checks pass.
 */
namespace Core.Pedidos.Rentabilidade
{
    public class BloquearAdicaoDeItemComRentabilidadeRuimUsecase
    {
        PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase;

        IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway;

        public BloquearAdicaoDeItemComRentabilidadeRuimUsecase(PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase, IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway)
        {
            this.configuracaoRentabilidadeGateway = configuracaoRentabilidadeGateway;
            this.permiteVisualizarRentabilidadeUsecase = permiteVisualizarRentabilidadeUsecase;
        }

        public bool DeveBloquearAdicaoDeItemComRentabilidadeRuim(RentabilidadeEnum rentabilidade, int? configuracaoRentabilidadeID)
        {
            // Example: ID 5, with permission and an active configuration that has
            // BloquearItensRuins true, still gives false for a Regular rating; only Ruim blocks.
            return PossuiConfiguracao(configuracaoRentabilidadeID) && TemPermissao() && BloqueioDeItensRuinsAtivo(configuracaoRentabilidadeID) && rentabilidade == RentabilidadeEnum.Ruim;
        }

        bool PossuiConfiguracao(int? configuracaoID)
        {
            return configuracaoID != null;
        }

        bool TemPermissao()
        {
            return permiteVisualizarRentabilidadeUsecase.Executar();
        }

        bool BloqueioDeItensRuinsAtivo(int? configuracaoID)
        {
            try
            {
                // Calling .Value relies on PossuiConfiguracao having already rejected null earlier
                // in the chain.
                var configuracaoRentabilidade = configuracaoRentabilidadeGateway.ObterPorID(configuracaoID.Value);
                var configuracaoEntity = new ConfiguracaoRentabilidadeEntity(configuracaoRentabilidade);

                return configuracaoEntity.IsAtiva() && configuracaoRentabilidade.BloquearItensRuins;
            }
            catch (ConfiguracaoRentabilidadeInexistenteException)
            {
                // An ID with no matching configuration for this account counts as not blocking.
                return false;
            }
        }
    }

    public static class BloquearAdicaoDeItemComRentabilidadeRuimUsecaseFactory
    {
        public static BloquearAdicaoDeItemComRentabilidadeRuimUsecase Make(int contaID)
        {
            return new BloquearAdicaoDeItemComRentabilidadeRuimUsecase(PermiteVisualizarRentabilidadeUsecaseFactory.Make(contaID), 
                                                                       ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID));
        }
    }
}
