/*
 * Wraps a profitability configuration to answer whether it is active, meaning its Tipo is anything
 * other than Desativada.
 */
namespace Core.Pedidos.Rentabilidade
{
    public class ConfiguracaoRentabilidadeEntity
    {
        IConfiguracaoRentabilidadeStruct configuracaoRentabilidade;

        public ConfiguracaoRentabilidadeEntity(IConfiguracaoRentabilidadeStruct configuracaoRentabilidade)
        {
            this.configuracaoRentabilidade = configuracaoRentabilidade;
        }

        public bool IsAtiva()
        {
            return configuracaoRentabilidade.Tipo != TipoRentabilidadeEnum.Desativada;
        }
    }
}
