
/*
 * Decides whether a single order item must be blocked because its profitability fell in the bad
 * range, and notifies a presenter when it does. Executar runs an ordered chain: permission, then
 * an active configuration found through the order, then the configuration's block flag, then the
 * item's range. PossuiConfiguracao stores the configuration in a field that the later checks read,
 * so the && order matters.
 */
namespace Core.Pedidos.Rentabilidade
{
    public class ValidarBloqueioDeRentabilidadeRuimUsecase
    {
        IValidarBloqueioDeRentabilidadeRuimPresenter presenter;
        PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase;
        IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway;
        IPedidoGateway pedidoGateway;
        IConfiguracaoRentabilidadeStruct configuracao;

        public ValidarBloqueioDeRentabilidadeRuimUsecase(
            IValidarBloqueioDeRentabilidadeRuimPresenter presenter,
            PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase,
            IPedidoGateway pedidoGateway,
            IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway)
        {
            this.presenter = presenter;
            this.permiteVisualizarRentabilidadeUsecase = permiteVisualizarRentabilidadeUsecase;
            this.pedidoGateway = pedidoGateway;
            this.configuracaoRentabilidadeGateway = configuracaoRentabilidadeGateway;
        }

        public bool Executar(int pedidoID, IItemPedido itemPedido)
        {
            if (TemPermissao() && PossuiConfiguracao(pedidoID) && BloqueioDeItensRuinsAtivo() && RentabilidadeDoItemFicouRuim(itemPedido))
            {
                // The presenter may be null; the block is still reported through the return value.
                presenter?.ApresentarMensagemDeErroDeBloqueioDeRentabilidadeRuim();
                return true;
            }

            return false;
        }

        private bool TemPermissao()
        {
            return permiteVisualizarRentabilidadeUsecase.Executar();
        }

        private bool PossuiConfiguracao(int pedidoID)
        {
            try
            {
                // Only a missing configuration is treated as false; any other exception from the
                // gateways propagates.
                var configuracaoId = pedidoGateway.ObterConfiguracaoDeRentabilidadeID(pedidoID);
                configuracao = configuracaoRentabilidadeGateway.ObterPorID(configuracaoId);

                var configuracaoRentabilidadeEntity = new ConfiguracaoRentabilidadeEntity(configuracao);
                return configuracaoRentabilidadeEntity.IsAtiva();
            }
            catch (ConfiguracaoRentabilidadeInexistenteException)
            {
                return false;
            }
        }

        private bool BloqueioDeItensRuinsAtivo()
        {
            return configuracao.BloquearItensRuins;
        }

        private bool RentabilidadeDoItemFicouRuim(IItemPedido item)
        {
            // A new profitability entity is built on each call; the item counts as bad when the
            // range has every bit of Ruim set.
            var rentabilidade = RentabilidadeFactoryMethod.Make(configuracao).FaixaDeRentabilidade(item);
            return rentabilidade.HasFlag(RentabilidadeEnum.Ruim);
        }
    }
}
