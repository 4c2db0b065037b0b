/*
 * Returns the ICMS ST gateway for an account, typed as its interface.
 */
namespace Core.Impostos.ConfiguracoesICMSST
{
	public static class ConfiguracaoICMSSTGatewayFactory
	{
		public static IConfiguracaoICMSSTGateway Make(int contaID)
		{
			return new ConfiguracaoICMSSTGateway(contaID);
		}
	}
}
