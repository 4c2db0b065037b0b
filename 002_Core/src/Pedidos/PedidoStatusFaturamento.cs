/*
 * Billing status as strings: "0" awaiting, "1" partially billed, "2" billed.
 */
namespace Core.Pedidos
{
    public static class PedidoStatusFaturamento
    {
        public const string AguardandoFaturamento = "0";
        public const string ParcialmenteFaturado = "1";
        public const string Faturado = "2";
    }
}
