/*
 * Public entry point for the device position; it forwards to the internal gateway, which does all
 * the work.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Core.Infraestrutura.Geolocalizacao
{
    public static class LocalizacaoService
    {
        public static async Task<Localizacao> ObterLocalizacao(CancellationToken token) 
            => await GeolocalizacaoGateway.ObterLocalizacao(token);
    }
} 
