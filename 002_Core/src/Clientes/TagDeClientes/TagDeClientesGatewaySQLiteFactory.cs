/*
 * Creates the SQLite tag gateway, which needs no constructor arguments.
 */
namespace Core.Clientes.TagDeClientes
{
	public class TagDeClientesGatewaySQLiteFactory
	{
		public static TagDeClientesGatewaySQLite Make()
		{
			return new TagDeClientesGatewaySQLite();
		}
	}
}
