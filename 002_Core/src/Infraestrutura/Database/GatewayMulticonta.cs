/*
 * Reuses all of Gateway's query and save logic, but against the MulticontasBD database.
 */
using SQLite;

namespace Core.Infraestrutura.Database
{
    public class GatewayMulticonta<T> : Gateway<T> where T : class, IModel, new()
    {
        public override SQLiteConnection ObterConexao()
        {
            return MulticontasBD.bd.database;
        }
    }
}
