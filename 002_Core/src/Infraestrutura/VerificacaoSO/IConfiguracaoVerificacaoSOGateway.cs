/*
 * Supplies the configuration used for the operating-system check through a single call.
 */
namespace Core.Infraestrutura.VerificacaoSO
{
    public interface IConfiguracaoVerificacaoSOGateway
    {
        ConfiguracaoVerificacaoSO ObterConfiguracao();
    }
}
