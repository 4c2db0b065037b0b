/*
 * Supplies the SQLite-backed gateway behind its interface, returning a new instance on each call.
 */
namespace Core.Infraestrutura.VerificacaoSO
{
    public class ConfiguracaoVerificacaoSOGatewaySQLiteFactory
    {
        public static IConfiguracaoVerificacaoSOGateway Make()
        {
            return new ConfiguracaoVerificacaoSOGatewaySQLite();
        }
    }
}
