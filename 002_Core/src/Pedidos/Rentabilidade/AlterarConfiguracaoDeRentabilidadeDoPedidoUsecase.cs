/*
 * Looks up the newest profitability configuration for a represented company and passes its ID to
 * the order-editing presenter. The factory wires the use case to a SQLite gateway scoped to the
 * given account, so lookups only see that account's configurations.
 */
namespace Core.Pedidos.Rentabilidade
{
    using Core.Pedidos.UI;

    public class AlterarConfiguracaoDeRentabilidadeDoPedidoUsecase
    {
        IConfiguracaoRentabilidadeGateway gateway;

        IEdicaoPedidoPresenter presenter;

        public AlterarConfiguracaoDeRentabilidadeDoPedidoUsecase(IConfiguracaoRentabilidadeGateway gateway, IEdicaoPedidoPresenter presenter)
        {
            this.gateway = gateway;
            this.presenter = presenter;
        }

        public void Executar(int? representadaId = 0)
        {
            // Null and zero both mean there is no represented company, so nothing is looked up and
            // the presenter is left untouched.
            if (representadaId.GetValueOrDefault() == 0)
            {
                return;
            }
            
            // A missing configuration is swallowed, and the presenter keeps whatever configuration
            // ID it already had.
            try
            {
                var configuracaoRentabilidade = gateway.BuscarUltimaConfiguracaoRentabilidade(representadaId.Value);
                presenter.AtualizarConfiguracaoDeRentabilidadeDoPedido(configuracaoRentabilidade.ID);
            }
            catch (ConfiguracaoRentabilidadeInexistenteException)
            {
            }  
        }
    }

    public static class AlterarConfiguracaoDeRentabilidadeDoPedidoUsecaseFactory
    {
        public static AlterarConfiguracaoDeRentabilidadeDoPedidoUsecase Make(int contaID, IEdicaoPedidoPresenter presenter)
        {
            return new AlterarConfiguracaoDeRentabilidadeDoPedidoUsecase(ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID), presenter);
        }
    }
}
