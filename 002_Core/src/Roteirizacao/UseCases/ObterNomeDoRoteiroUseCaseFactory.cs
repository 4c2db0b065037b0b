/*
 * Creates ObterNomeDoRoteiroUseCase with a gateway from RoteiroGatewayFactory on each call.
 */
using Core.Roteirizacao.Gateways;

namespace Core.Roteirizacao.UseCases
{
    public static class ObterNomeDoRoteiroUseCaseFactory
    {
        public static ObterNomeDoRoteiroUseCase Make()
        {
            return new ObterNomeDoRoteiroUseCase(RoteiroGatewayFactory.Make());
        }
    }
}
