/*
 * Reports the app data directory from Xamarin.Essentials as the default system path.
 */
using Xamarin.Essentials;

namespace Core.Infraestrutura
{
    public class CaminhosDoSistema : ICaminhosDoSistema
    {
        public string CaminhoPadraoDoSistema
            => FileSystem.AppDataDirectory;
    }
}
