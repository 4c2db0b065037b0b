/*
 * Validations the order model can name: payment condition, seller discounts, multiples, flex
 * balance, and bad profitability.
 */
namespace Core.Pedidos.Modelo.Validacoes
{
    public enum ModeloPedidoValidacoesEnum
    {
        CondicaoDePagamento,
        DescontosAcrescimosDoVendedor,
        ProdutoMultiplo,
        SaldoFlex,
        BloqueioDeRentabilidadeRuim
    }
}
