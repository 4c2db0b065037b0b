/*
 * Creates the SQLite tag-link gateway, which needs no arguments.
 */
namespace Core.Clientes.TagDeClientes
{
	public class VinculoDeTagDeClientesGatewaySQLiteFactory
	{
		public static VinculoDeTagDeClientesGatewaySQLite Make()
		{
			return new VinculoDeTagDeClientesGatewaySQLite();
		}
	}
}
