/*
 * Fetches the configuration for a key, scoped to the session's logged-in company, through a
 * gateway the factory creates.
 */
using Core.Infraestrutura.Utils;

namespace Core.Configuracoes
{
    public static class ConfiguracaoService
    {
        public static Configuracoes ObterConfiguracao(ChaveDaConfiguracao chave)
        {
            return ConfiguracoesGatewayFactory
                .Make()
                .ObterConfiguracaoDaChaveDaEmpresa(chave, Sessao.sessao.EmpresaLogada.ID);
        }
    }
}
