/*
 * Order item editing note explaining that prices are averaged because the product's variations
 * have different prices.
 */
namespace Core.Strings
{
    public static partial class Mensagens
    {
        public static class EdicaoItemPedido
        {
            public const string PrecoLiquidoICSMST = "O Preço líquido e o ICMS-ST (quando apresentado) neste item são uma média devido às variações do produto possuírem preços diferentes entre si.";
        }
    }
}
