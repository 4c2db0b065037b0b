/*
 * Reads the configuration row with the highest ID from the local SQLite database, or null when the
 * table is empty.
 */
using System.Linq;

namespace Core.Infraestrutura.VerificacaoSO
{
    public class ConfiguracaoVerificacaoSOGatewaySQLite : IConfiguracaoVerificacaoSOGateway
    {
        public ConfiguracaoVerificacaoSO ObterConfiguracao()
        {
            // Uses the shared static database connection. Sorting by ID descending makes the most
            // recently inserted row win.
            return Database.MobileBD.bd.database
                .Table<ConfiguracaoVerificacaoSO>()
                .OrderByDescending(i => i.ID)
                .FirstOrDefault();
        }
    }
}
