/*
 * Creates a new EmpresaGatewaySQLite on every call, with no parameters.
 */
using Core.Administrativo;

namespace Core.Empresas
{
	public class EmpresaGatewaySQLiteFactory
	{
		#region PublicMethods

		public static EmpresaGatewaySQLite Make()
		{
			return new EmpresaGatewaySQLite();
		}

		#endregion
	}
}
