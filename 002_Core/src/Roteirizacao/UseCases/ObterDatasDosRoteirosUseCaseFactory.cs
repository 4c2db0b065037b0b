/*
 * Wires ObterDatasDosRoteirosUseCase with a new Cron and a gateway from RecorrenciaGatewayFactory
 * on each call.
 */
namespace Core.Roteirizacao.UseCases
{
    public static class ObterDatasDosRoteirosUseCaseFactory
    {
        public static ObterDatasDosRoteirosUseCase Make()
        {
            return new ObterDatasDosRoteirosUseCase(CronFactory.Make(),
                                                    Gateways.RecorrenciaGatewayFactory.Make());
        }
    }
}
