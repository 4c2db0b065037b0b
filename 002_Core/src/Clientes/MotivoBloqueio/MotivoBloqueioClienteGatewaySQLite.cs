/*
 * Looks up block reasons through the shared SQLite connection; ObterMotivoBloqueioPorId returns
 * null when no row has that ID.
 */
using System.Linq;
using Core.Infraestrutura.Database;
using SQLite;

namespace Core.Clientes.MotivoBloqueio
{
    public class MotivoBloqueioClienteGatewaySQLite : IMotivoBloqueioClienteGateway
    {
        public MotivoBloqueioCliente ObterMotivoBloqueioPorId(int id)
        {
            return MobileBD.bd.database.Table<MotivoBloqueioCliente>().FirstOrDefault(x => x.ID == id);
        }

        /// <summary>
        /// Returns a SQL fragment for a SELECT list; the outer query must alias the customer table
        /// as c, and DescricaoMotivoBloqueio comes out null when no reason matches.
        /// </summary>
        public static string ObterSubSelectDescricaoMotivoBloqueioCliente()
        {
            return @"(SELECT motivo
                                                          FROM vendas_motivobloqueiocliente
                                                         WHERE id = c.motivo_bloqueio_id
                                                         LIMIT 1) AS DescricaoMotivoBloqueio";
        }
    }
}
