/*
 * Builds a new ContaGatewaySQLite for the given account ID, with no validation.
 */
namespace Core.Empresas
{
	public static class ContaGatewaySQLiteFactory
	{
		#region PublicMethods

		// ReSharper disable once InconsistentNaming
		public static ContaGatewaySQLite Make(int contaID)
		{
			return new ContaGatewaySQLite(contaID);
		}

		#endregion
	}
}
