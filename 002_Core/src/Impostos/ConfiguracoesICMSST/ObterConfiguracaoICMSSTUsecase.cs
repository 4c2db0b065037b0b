/*
 * Resolves an ICMS ST configuration, where a given configuration ID takes priority over the NCM,
 * state and exception criteria. A miss on the criteria yields null. A missing ID still throws,
 * because only ConfiguracaoICMSSTInexistenteException is caught and the by-ID exception does not
 * derive from it.
 */
namespace Core.Impostos.ConfiguracoesICMSST
{
	public class ObterConfiguracaoICMSSTUsecase
	{
		#region Vars

		private readonly IConfiguracaoICMSSTGateway _configuracaoIcmsstGateway;

		#endregion

		#region Constructors

		public ObterConfiguracaoICMSSTUsecase(
			IConfiguracaoICMSSTGateway configuracaoIcmsstGateway
		)
		{
			_configuracaoIcmsstGateway = configuracaoIcmsstGateway;
		}

		#endregion

		#region PublicMethods

		public IConfiguracaoICMSST Executar(
			int? configuracaoIcmsStId,
			int ncmId,
			string estadoDestino,
			int? excecaoFiscalId
		)
		{
			try
			{
				if (configuracaoIcmsStId != null)
				{
					return _configuracaoIcmsstGateway.ObterConfiguracaoICMSSTPorID(configuracaoIcmsStId.Value);
				}

				return _configuracaoIcmsstGateway.ObterConfiguracaoICMSST(ncmId, estadoDestino, excecaoFiscalId);
			}
			catch (ConfiguracaoICMSSTInexistenteException)
			{
				return null;
			}
		}

		#endregion
	}
}
