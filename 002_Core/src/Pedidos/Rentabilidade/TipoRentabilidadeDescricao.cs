/*
 * Gives a display text for each configuration type, as an extension method on
 * TipoRentabilidadeEnum. Desativada has a text even though the calculation factory rejects it. Any
 * value outside the three cases, such as an unnamed integer cast to the enum, throws
 * TipoInexistenteDeConfiguracaoDeRentabilidadeException.
 */
namespace Core.Pedidos.Rentabilidade
{
    public static class TipoRentabilidadeDescricao
    {
        private const string POR_PRECO_MINIMO = "Por preço mínimo";
        private const string POR_DESCONTO_MEDIO = "Por desconto médio";
        private const string DESATIVADA = "Desativada";

        public static string Descricao(this TipoRentabilidadeEnum tipo)
        {
            switch (tipo)
            {
                case TipoRentabilidadeEnum.PorPrecoMinimo:
                    return POR_PRECO_MINIMO;
                case TipoRentabilidadeEnum.PorDesconto:
                    return POR_DESCONTO_MEDIO;
                case TipoRentabilidadeEnum.Desativada:
                    return DESATIVADA;
                default: 
                    throw new TipoInexistenteDeConfiguracaoDeRentabilidadeException();
            }
        }
    }
}
