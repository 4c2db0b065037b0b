/*
 * Decides whether the device's OS level or the app version falls below the configured minimum, and
 * builds the Portuguese messages shown to the user. The configuration is loaded from the gateway
 * on first access and cached. A null result is not cached, so later accesses query the gateway
 * again. The name, date and version helpers treat every platform other than Android as iOS. The
 * message methods read the cutoff date with .Value, so they expect a configuration that has a
 * cutoff date for the platform.
 */
using System;
using System.Text;

namespace Core.Infraestrutura.VerificacaoSO
{
    public class ServicoVerificacaoVersaoSO
    {
        private readonly PlataformaEnum _plataforma;
        /// <summary>
        /// The device's OS number. On Android it is an API level; on iOS it is compared as is with
        /// ApiLevelMinimaiOS.
        /// </summary>
        private readonly int _deviceVersaoSO;
        private readonly IConfiguracaoVerificacaoSOGateway _configuracaoVerificacaoSoGateway;

        private ConfiguracaoVerificacaoSO _configuracaoVerificacaoSO;
        /// <summary>
        /// Lazily loaded configuration shared by every method below.
        /// </summary>
        private ConfiguracaoVerificacaoSO ConfiguracaoVerificacaoSO
        {
            get
            {
                if (_configuracaoVerificacaoSO != null)
                {
                    return _configuracaoVerificacaoSO;
                }

                _configuracaoVerificacaoSO = ObterConfiguracaoVerificacaoSO();

                return _configuracaoVerificacaoSO;
            }
        }

        public ServicoVerificacaoVersaoSO(PlataformaEnum plataforma,
            int deviceVersaoSO,
            IConfiguracaoVerificacaoSOGateway configuracaoVerificacaoSoGateway)
        {
            _plataforma = plataforma;
            _deviceVersaoSO = deviceVersaoSO;
            _configuracaoVerificacaoSoGateway = configuracaoVerificacaoSoGateway;
        }

        private ConfiguracaoVerificacaoSO ObterConfiguracaoVerificacaoSO()
        {
            return _configuracaoVerificacaoSoGateway.ObterConfiguracao();
        }

        public Boolean DispositivoPrecisaAtualizarVersaoDoSistema()
        {
            // With no stored configuration, no update is required.
            if (ConfiguracaoVerificacaoSO == null)
            {
                return false;
            }

            switch (_plataforma)
            {
                case PlataformaEnum.Android:
                    // A null cutoff date turns the check off. Otherwise, for example, a minimum of
                    // 26 against a device at 24 returns true.
                    if (ConfiguracaoVerificacaoSO.DataLimiteAndroid == null)
                    {
                        return false;
                    }

                    return _deviceVersaoSO < ConfiguracaoVerificacaoSO.ApiLevelMinimaAndroid;

                case PlataformaEnum.iOS:
                    if (ConfiguracaoVerificacaoSO.DataLimiteiOS == null)
                    {
                        return false;
                    }

                    return _deviceVersaoSO < ConfiguracaoVerificacaoSO.ApiLevelMinimaiOS;
                // Platforms other than Android and iOS never need an update.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds three lines joined by Environment.NewLine: the cutoff and minimum, the device's
        /// current version, and a request to upgrade.
        /// </summary>
        public String ObterMensagemDeUpgradeDeVersao(DateTime data)
        {
            var plataformaNome = ObterPlataformaNome();
            var dataDeCorte = ObterDataDeCorte();
            var versaoMinima = ObterVersaoMinima();
            var versaoDoDevice = ObeterVersaoDoDevice();

            var mensagem = new StringBuilder();

            ObterMensagemDeSolicitacaoDeUpgrade(mensagem,
                dataDeCorte,
                plataformaNome,
                versaoMinima,
                versaoDoDevice);

            return mensagem.ToString();
        }

        /// <summary>
        /// Only a device that needs an update can be past the limit. .Value is reached only when
        /// the cutoff date is non-null, because the check above returns false for a null date. The
        /// comparison is strict and includes the time of day, so a moment equal to the cutoff is
        /// not past it.
        /// </summary>
        public Boolean ExtrapolouDataLimiteParaAtualizarVersao(DateTime data)
        {
            if (DispositivoPrecisaAtualizarVersaoDoSistema() == false)
            {
                return false;
            }

            var dataDeCorte = ObterDataDeCorte();
            return data > dataDeCorte.Value;
        }

        private void ObterMensagemDeSolicitacaoDeUpgrade(StringBuilder mensagem,
            DateTime? dataDeCorte,
            String plataformaNome,
            String versaoMinimaNome,
            String versaoDeviceNome)
        {
            // The "/" in the custom format is the culture's date separator.
            mensagem.Append($"A partir de {dataDeCorte.Value.ToString("dd/MM/yyyy")} este aplicativo será compatível apenas nos aparelhos com {plataformaNome} versão {versaoMinimaNome} ou superior.");
            mensagem.Append(System.Environment.NewLine);
            mensagem.Append($"Este aparelho possui {plataformaNome} {versaoDeviceNome}.");
            mensagem.Append(System.Environment.NewLine);
            mensagem.Append($"Por favor, atualize a versão do {plataformaNome} ou substitua seu aparelho por outro que esteja dentro das recomendações mínimas antes da data acima.");
        }

        private bool PlataformaEhAndroid()
        {
            return _plataforma == PlataformaEnum.Android;
        }

        private String ObterPlataformaNome()
        {
            if (PlataformaEhAndroid())
            {
                return "Android";
            }

            return "iOS";
        }

        private DateTime? ObterDataDeCorte()
        {
            if (PlataformaEhAndroid())
            {
                return ConfiguracaoVerificacaoSO.DataLimiteAndroid;
            }

            return ConfiguracaoVerificacaoSO.DataLimiteiOS;
        }

        private String ObterVersaoMinima()
        {
            if (PlataformaEhAndroid())
            {
                return ObterVersaoMinimaAndroid(ConfiguracaoVerificacaoSO.ApiLevelMinimaAndroid);
            }

            // On iOS the message shows the raw number rather than a release name.
            return ConfiguracaoVerificacaoSO.ApiLevelMinimaiOS.ToString();
        }

        private String ObeterVersaoDoDevice()
        {
            if (PlataformaEhAndroid())
            {
                // The device's level goes through the same Android release-name table as the
                // minimum.
                return ObterVersaoMinimaAndroid(_deviceVersaoSO);
            }

            return _deviceVersaoSO.ToString();
        }

        /// <summary>
        /// Maps an Android API level to its release name; for example, 26 gives "8.0". Levels
        /// outside the table give an empty string, which leaves a blank in the message.
        /// </summary>
        private String ObterVersaoMinimaAndroid(int versao)
        {
            switch (versao)
            {
                case 14:
                    return "4.0.1 - 4.0.2";

                case 15:
                    return "4.0.3 - 4.0.4";

                case 16:
                    return "4.1";

                case 17:
                    return "4.2";

                case 18:
                    return "4.3";

                case 19:
                    return "4.4";

                case 20:
                    return "4.4W";

                case 21:
                    return "5.0";

                case 22:
                    return "5.1";

                case 23:
                    return "6";

                case 24:
                    return "7.0";

                case 25:
                    return "7.1";

                case 26:
                    return "8.0";

                case 27:
                    return "8.1";

                case 28:
                    return "9";

                case 29:
                    return "10";

                case 30:
                    return "11";

                case 31:
                    return "12";
                    
                case 32:
                    return "12L";
                    
                case 33:
                    return "13";

                case 34:
                    return "14";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns true together with the recommended version when the app version is below the
        /// minimum. For example, "120" against a minimum of "125" gives (true, recommended
        /// version). Non-numeric text makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public (Boolean, String) DeveAtualizarOApp(string versaoDoApp)
        {
            if (ConfiguracaoVerificacaoSO == null)
            {
                return (false, string.Empty);
            }

            var versaoAppDouble = Convert.ToInt32(versaoDoApp);
            var versaoMinimaDoApp = ObterVersaoMinimaDoApp(_plataforma);

            if (versaoAppDouble < Convert.ToInt32(versaoMinimaDoApp))
            {
                var versaoRecomendada = ObterVersaoRecomendadaDoApp(_plataforma);
                return (true, versaoRecomendada);
            }

            return (false, string.Empty);
        }

        private int ObterVersaoMinimaDoApp(PlataformaEnum plataforma)
        {
            var versaoMinima = plataforma == PlataformaEnum.Android ? ConfiguracaoVerificacaoSO.VersaoMinimaAndroid :
                ConfiguracaoVerificacaoSO.VersaoMinimaiOS;

            // A null minimum converts to 0, so no app version is below it.
            return Convert.ToInt32(versaoMinima);
        }

        private String ObterVersaoRecomendadaDoApp(PlataformaEnum plataforma)
        {
            // Returned as stored, so it may be null.
            return plataforma == PlataformaEnum.Android ? ConfiguracaoVerificacaoSO.VersaoRecomendadaAndroid :
                ConfiguracaoVerificacaoSO.VersaoRecomendadaiOS;
        }

        /// <summary>
        /// Builds the title and body shown once the device is no longer supported. The body uses
        /// "\n" line breaks rather than Environment.NewLine.
        /// </summary>
        public (string titulo, string mensagem) ObterTituloEMensagemDeVersaoObsoleta()
        {
            var plataformaNome = ObterPlataformaNome();
            var versaoDispositivo = ObeterVersaoDoDevice();

            // Read with .Value below, so a null cutoff date for the platform throws here.
            var dataLimite = ObterDataDeCorte();
            var versaoMinima = ObterVersaoMinima();

            var titulo = $"Este aplicativo não dá mais suporte ao seu aparelho com {plataformaNome} {versaoDispositivo}";
            var mensagem = $"Desde {dataLimite.Value.ToString("dd/MM/yyyy")} o aplicativo Peltaro é compatível apenas nos aparelhos com {plataformaNome} versão {versaoMinima} ou superior.\n \nPor favor, atualize a versão do {plataformaNome} ou substitua seu aparelho por outro que esteja dentro destas recomendações mínimas.\n\nEnquanto isso, você pode acessar o Peltaro pelo navegador de seu computador.";

            return (titulo, mensagem);
        }
    }
}
