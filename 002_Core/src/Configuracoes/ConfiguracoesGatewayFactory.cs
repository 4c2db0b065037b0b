/*
 * Creates one ConfiguracoesGateway on first use, keeps it in a static field, and returns that same
 * instance on later calls.
 */
namespace Core.Configuracoes
{
    public static class ConfiguracoesGatewayFactory
    {
        private static ConfiguracoesGateway _gateway;
        public static ConfiguracoesGateway Make()
        {
            return _gateway ?? (_gateway = new ConfiguracoesGateway());
        }
    }
}
