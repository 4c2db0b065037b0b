/*
 * Fetches the active B2B configuration for one empresa.
 */
namespace Core.Clientes.B2B
{
    public interface IConfiguracaoB2BGateway
    {
        ConfiguracaoB2B ObterConfiguracaoAtiva(int empresaId);
    }
}
