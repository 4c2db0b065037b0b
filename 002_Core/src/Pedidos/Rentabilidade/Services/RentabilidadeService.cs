/*
 * Looks up the latest profitability configuration for a representada, returning null instead of a
 * configuration whenever one does not apply. The static factory wires the service to the SQLite
 * configuration gateway for a company.
 */
namespace Core.Pedidos.Rentabilidade.Services
{
    public class RentabilidadeService: IRentabilidadeService
    {
        private readonly IConfiguracaoRentabilidadeGateway _configuracaoRentabilidadeGateway;

        public RentabilidadeService(IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway)
        {
            _configuracaoRentabilidadeGateway = configuracaoRentabilidadeGateway;
        }

        public ConfiguracaoRentabilidade ObterConfiguracaoRentabilidade(int empresaId, int? representadaId)
        {
            // Null and 0 both mean no representada, so no lookup is made.
            if (representadaId.GetValueOrDefault() == 0) return null;

            try
            {
                if (!TemPermissaoDeRentabilidade(empresaId))
                    return null;

                // Only ConfiguracaoRentabilidadeInexistenteException becomes null; the explicit
                // cast throws InvalidCastException if the gateway returns an object that is not a
                // ConfiguracaoRentabilidade.
                return (ConfiguracaoRentabilidade)_configuracaoRentabilidadeGateway.BuscarUltimaConfiguracaoRentabilidade(representadaId!.Value);
            }
            catch (ConfiguracaoRentabilidadeInexistenteException)
            {
                return null;
            }
        }

        public bool TemPermissaoDeRentabilidade(int empresaId)
        {
            // Builds a new permission use case on every call.
            return PermiteVisualizarRentabilidadeUsecaseFactory.Make(empresaId).Executar();
        }
    }


    public static class RentabilidadeServiceFactory
    {
        public static RentabilidadeService Make(int empresaId)
        {
            return new RentabilidadeService(ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(empresaId));
        }
    }
}
