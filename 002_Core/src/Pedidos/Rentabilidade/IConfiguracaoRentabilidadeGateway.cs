/*
 * Loads a profitability configuration, either the latest for a represented firm or one by its id.
 */
namespace Core.Pedidos.Rentabilidade
{
    public interface IConfiguracaoRentabilidadeGateway
    {
        IConfiguracaoRentabilidadeStruct BuscarUltimaConfiguracaoRentabilidade(int representadaId);
        IConfiguracaoRentabilidadeStruct ObterPorID(int configuracaoRentabilidadeID);
    }
}
