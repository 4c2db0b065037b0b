/*
 * Reads the device position through Xamarin.Essentials and turns it into a Localizacao, accepting
 * only fixes newer than the last one returned. It asks first at best accuracy. If that gives no
 * fix or a stale one, it asks once more at default accuracy, and if that is stale too it returns
 * an empty Localizacao instead of failing. The static timestamp is shared by all callers and moves
 * forward on each success. Other failures are mapped to this module's exception types.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Core.Infraestrutura.Geolocalizacao
{
    internal static class GeolocalizacaoGateway
    {
        /// <summary>
        /// Timestamp of the last fix handed out; MinValue means none yet, so any fix with a real
        /// timestamp passes the staleness check.
        /// </summary>
        private static DateTimeOffset _ultimoTimestampDeLocalizacao = DateTimeOffset.MinValue;

        internal static async Task<Localizacao> ObterLocalizacao(CancellationToken token)
        {
            try
            {
                Location location = await ObterLocalizacaoAtualizada(token);
                _ultimoTimestampDeLocalizacao = location.Timestamp;
                return CriarLocalizacao(location);
            } catch (LocalizacaoDesatualizadaException)
            {
                return Localizacao.MakeLocalizacaoVazia();
            } catch (Exception e)
            { 
                throw ConverterExcecao(e);
            }
        }

        private static async Task<Location> ObterLocalizacaoAtualizada(CancellationToken token)
        {
            try
            {
                return await ObterLocalizacaoAtualizadaComPrecisaoAlta(token);
            } catch (LocalizacaoDesatualizadaException)
            {
                return await ObterLocalizacaoAtualizadaComPrecisaoMedia(token);
            }
        }

        private static async Task<Location> ObterLocalizacaoAtualizadaComPrecisao(GeolocationAccuracy precisao, CancellationToken token)
        {
            Location location = await ObterLocalizacaoDoXamarinEssentials(precisao, token);
            // Runs before the staleness check so that a null fix caused by denied permission comes
            // out as PermissaoNegadaException rather than being treated as stale and retried.
            await ValidarSeEhLocalizacaoNulaPorPermissaoNegadaAsync(location);
            ValidarSeEhLocalizacaoEstaDesatualizada(location);
            return location;       
        }

        private static async Task<Location> ObterLocalizacaoAtualizadaComPrecisaoAlta(CancellationToken token)
            => await ObterLocalizacaoAtualizadaComPrecisao(GeolocationAccuracy.Best, token);

        private static async Task<Location> ObterLocalizacaoAtualizadaComPrecisaoMedia(CancellationToken token)
            => await ObterLocalizacaoAtualizadaComPrecisao(GeolocationAccuracy.Default, token);
        
        private static bool EhLocalizacaoDesatualizada(Location location)
        {
            if (location == null) return true;

            // A fix with the same timestamp as the last one returned also counts as stale, so a
            // repeated fix is rejected.
            return location.Timestamp <= _ultimoTimestampDeLocalizacao;
        }
            
        private static async Task ValidarSeEhLocalizacaoNulaPorPermissaoNegadaAsync(Location location)
        {
            
            if (location != null) return;

            // A null fix with any other permission status is left to the staleness check, which
            // treats it as stale.
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Denied) 
                throw new PermissaoNegadaException();
        }

        private static void ValidarSeEhLocalizacaoEstaDesatualizada(Location location)
        {
            if (EhLocalizacaoDesatualizada(location)) throw new LocalizacaoDesatualizadaException();
        }

        private static async Task<Location> ObterLocalizacaoDoXamarinEssentials(GeolocationAccuracy precisao, CancellationToken token)
        {
            // Each attempt gets a five-second timeout, so the two attempts together allow roughly
            // ten seconds.
            var request = new GeolocationRequest(precisao, TimeSpan.FromSeconds(5));
            Location location = await Geolocation.GetLocationAsync(request, token);
            return location;
        }

        private static Localizacao CriarLocalizacao(Location location) 
            => new Localizacao(location.Latitude, location.Longitude)
            {
                Precisao = location.Accuracy,
                OriginadoDeUmMock = location.IsFromMockProvider
            };

        private static ObterLocalizacaoException ConverterExcecao(Exception e)
        {           
            switch (e) 
            {
                case FeatureNotSupportedException _:
                    return new ServicoDeLocalizacaoNaoSuportadoException(e);
                case FeatureNotEnabledException _:
                    return new ServicoDeLocalizacaoDesabilitadoException(e); 
                case PermissionException _:
                    return new PermissaoNegadaException(e);
                // Already this module's own type, so it is returned as is rather than wrapped.
                case PermissaoNegadaException permissaoNegadaException:
                    return permissaoNegadaException;       
                default:
                    return new ObterLocalizacaoException(e);
            }
        }        
    }
} 
