/*
 * Gets a company's profitability configuration, with representadaId defaulting to 0 rather than
 * null, and checks permission.
 */
namespace Core.Pedidos.Rentabilidade.Services
{
    public interface IRentabilidadeService
    {
        ConfiguracaoRentabilidade ObterConfiguracaoRentabilidade(int empresaId, int? representadaId = 0);
        bool TemPermissaoDeRentabilidade(int empresaId);
    }
}
