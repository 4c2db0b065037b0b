/*
 * Shows the profitability band already stored on an order instead of calculating it from the
 * items. Each run first hides the indicator. It then stops silently unless the order has a
 * configuration ID, the account is allowed and the configuration is active, and finally it shows
 * the stored value if there is one. Nothing is cached here beyond what the permission usecase
 * keeps, so every call that passes the permission check reloads the configuration. The async
 * variant runs only the configuration load through AppTask.Run and honours a cancellation token.
 */
using System.Threading;

namespace Core.Pedidos.Rentabilidade
{
    public class ObterRentabilidadeDoPedidoUsecase
    {
        private readonly PermiteVisualizarRentabilidadeUsecase _permiteVisualizarRentabilidadeUsecase;
        private readonly IConfiguracaoRentabilidadeGateway _configuracaoRentabilidadeGateway;

        private IConfiguracaoRentabilidadeStruct _configuracao;

        private readonly IVisibilidadeRentabilidadePresenter _presenter;

        public ObterRentabilidadeDoPedidoUsecase(
            PermiteVisualizarRentabilidadeUsecase permiteVisualizarUsecase,
            IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway,
            IVisibilidadeRentabilidadePresenter presenter)
        {
            _permiteVisualizarRentabilidadeUsecase = permiteVisualizarUsecase;
            _configuracaoRentabilidadeGateway = configuracaoRentabilidadeGateway;
            _presenter = presenter;
        }

        public void Executar(IPedido pedido)
        {
            // Hiding first means every early return leaves the indicator hidden instead of showing
            // an old band.
            _presenter.EsconderRentabilidade(RentabilidadeEnum.Indefinida);

            if (!PossuiConfiguracao(pedido))
                return;

            if (!TemPermissao())
                return;

            if (!ConfiguracaoAtiva(pedido))
                return;

            var rentabilidadeEnum = ObterFaixaDeRentabilidadeDoPedido(pedido);

            // Indefinida is never shown, so an order without a stored value stays hidden.
            if (rentabilidadeEnum != RentabilidadeEnum.Indefinida)
                _presenter.MostrarRentabilidade(rentabilidadeEnum);
        }

        public async System.Threading.Tasks.Task ExecutarAsync(IPedido pedido, CancellationToken cancellationToken = default)
        {
            _presenter.EsconderRentabilidade(RentabilidadeEnum.Indefinida);

            if (!PossuiConfiguracao(pedido))
                return;

            if (!TemPermissao())
                return;

            var deveCalcularRentabilidade = await Infraestrutura.Threading.Tasks.AppTask.Run(() => ConfiguracaoAtiva(pedido), cancellationToken);
            // Checked again after the await so that a cancellation raised during the load stops
            // the run before the presenter is touched.
            cancellationToken.ThrowIfCancellationRequested();

            if (!deveCalcularRentabilidade)
                return;

            var rentabilidadeEnum = ObterFaixaDeRentabilidadeDoPedido(pedido);

            if (rentabilidadeEnum != RentabilidadeEnum.Indefinida)
                _presenter.MostrarRentabilidade(rentabilidadeEnum);
        }

        private RentabilidadeEnum ObterFaixaDeRentabilidadeDoPedido(IPedido pedido)
        {
            if (PedidoNaoPossuiRentabilidade(pedido))
                return RentabilidadeEnum.Indefinida;

            // The stored number is cast straight to the enum, so stored values must match
            // RentabilidadeEnum's members.
            return (RentabilidadeEnum)pedido.Rentabilidade.Value;
        }

        private bool PedidoNaoPossuiRentabilidade(IPedido pedido)
        {
            return !pedido.Rentabilidade.HasValue;
        }

        private bool PossuiConfiguracao(IPedido pedido)
        {
            return pedido.ConfiguracaoRentabilidadeID.HasValue;
        }

        private bool TemPermissao()
        {
            return _permiteVisualizarRentabilidadeUsecase.Executar();
        }

        private bool ConfiguracaoAtiva(IPedido pedido)
        {
            try
            {
                _configuracao = _configuracaoRentabilidadeGateway.ObterPorID(pedido.ConfiguracaoRentabilidadeID.Value);
                return new ConfiguracaoRentabilidadeEntity(_configuracao).IsAtiva();
            }

            catch (ConfiguracaoRentabilidadeInexistenteException)
            {
                // A configuration that the gateway reports as missing is treated as inactive,
                // which ends the run with the indicator hidden.
                return false;
            }
        }
    }
}
