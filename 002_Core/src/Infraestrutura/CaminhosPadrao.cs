/*
 * Resolves the default system path through the Splat service locator and builds directory objects
 * from it. Each property access resolves ICaminhosDoSistema again and creates a new DirectoryInfo
 * or backup-directory object, so nothing is cached here. When no service is registered, the
 * default implementation is registered on the spot and an error is logged.
 */
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Splat;
using System;
using System.IO;

namespace Core.Infraestrutura
{
    public static class CaminhosPadrao
    {
        public static string CaminhoPadraoDoSistema
            => ObterCaminhoPadraoDoSistema();
        public static DirectoryInfo DiretorioPadraoDoSistema
            => new DirectoryInfo(CaminhoPadraoDoSistema);
        public static DiretorioDoBackupDiario DiretorioDoBackupDiario
            => new DiretorioDoBackupDiario(DiretorioPadraoDoSistema);

        private static string ObterCaminhoPadraoDoSistema()
        {
            var caminhosDoSistema = ObterInstanciaDoCaminhosDoSistema();

            if (InstanciaJaFoiRegistrada(caminhosDoSistema))
                return caminhosDoSistema.CaminhoPadraoDoSistema;

            // Registering before the second lookup means that lookup finds the default
            // CaminhosDoSistema. The error is logged afterwards to record that the fallback was
            // taken.
            RegistrarInstanciaDoCaminhosDoSistema();
            RegistrarExcecaoQuandoInstanciaEhNula();
            return ObterInstanciaDoCaminhosDoSistema().CaminhoPadraoDoSistema;
        }

        private static bool InstanciaJaFoiRegistrada(ICaminhosDoSistema caminhosDoSistema)
            => caminhosDoSistema != null;

        private static void RegistrarExcecaoQuandoInstanciaEhNula()
            => DevLogGateway.LogarErro(new Exception("Instância do CaminhoPadraoDoSistema está nula"));

        private static ICaminhosDoSistema ObterInstanciaDoCaminhosDoSistema()
            => Locator.Current.GetService<ICaminhosDoSistema>();

        public static void RegistrarInstanciaDoCaminhosDoSistema()
            => Locator.CurrentMutable.Register(() => new CaminhosDoSistema(), typeof(ICaminhosDoSistema));
        /// <summary>
        /// The factory returns the same passed instance on every resolve, while the parameterless
        /// overload builds a new CaminhosDoSistema each time.
        /// </summary>
        public static void RegistrarInstanciaDoCaminhosDoSistema(ICaminhosDoSistema caminhosDoSistema)
            => Locator.CurrentMutable.Register(() => caminhosDoSistema, typeof(ICaminhosDoSistema));
    }
}
