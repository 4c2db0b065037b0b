/*
 * Price table type codes; Livre uses "P", not its initial.
 */
namespace Core.TabelasDePreco
{
    public static class TipoTabelaPreco
    {
        public const string Acrescimo = "A";

        public const string Desconto = "D";

        public const string Livre = "P";
    }
}
