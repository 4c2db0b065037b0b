/*
 * Builds check-in/check-out controllers, using LocalizacaoService.ObterLocalizacao as the location
 * source by default, or any delegate the caller passes.
 */
using Core.Infraestrutura.Geolocalizacao;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public static class CheckInCheckOutControllerFactory
    {
        public static CheckInCheckOutController Make()
        {
            return Make(LocalizacaoService.ObterLocalizacao);
        }

        public static CheckInCheckOutController Make(ObterLocalizacaoAsyncDelegate obterLocalizacaoAsync)
        {
            return new CheckInCheckOutController(obterLocalizacaoAsync);
        }
    }
}
