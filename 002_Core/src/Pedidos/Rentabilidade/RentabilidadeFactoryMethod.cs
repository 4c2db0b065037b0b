/*
 * Chooses the profitability calculation from the configuration type, either minimum-price or
 * discount; any other type, Desativada included, throws
 * TipoInexistenteParaCalcularRentabilidadeException.
 */
namespace Core.Pedidos.Rentabilidade
{
    public class RentabilidadeFactoryMethod
    {
        public static RentabilidadeEntity Make(IConfiguracaoRentabilidadeStruct configuracao)
        {
            if (configuracao.Tipo == TipoRentabilidadeEnum.PorPrecoMinimo)
                return new RentabilidadePorPrecoMinimoEntity(configuracao);

            if (configuracao.Tipo == TipoRentabilidadeEnum.PorDesconto)
                return new RentabilidadePorDescontoEntity(configuracao);

            throw new TipoInexistenteParaCalcularRentabilidadeException();
        }
    }
}
