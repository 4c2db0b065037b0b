/*
 * Wires the use case to the SQLite-backed ICMS ST gateway of the given account.
 */
namespace Core.Impostos.ConfiguracoesICMSST
{
	public class ObterConfiguracaoICMSSTUsecaseFactory
	{
		public static ObterConfiguracaoICMSSTUsecase Make(int contaId)
		{
			return new ObterConfiguracaoICMSSTUsecase(
				ConfiguracaoICMSSTGatewayFactory.Make(contaId)
			);
		}
	}
}
