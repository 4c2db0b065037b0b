/*
 * Result codes for generating an order: Sucesso, or a failure reason such as missing items,
 * payment, required fields, carrier or freight, flex balance, zero prices, bad profitability or
 * zero quantity.
 */
namespace Core.Pedidos
{
    public enum StatusGeracaoPedido
    {
        Sucesso,
        SemItens,
        SemCondicaoPagamento,        
        SemFormaPagamento,
        TamanhoMaximoExcedido,
        CampoObrigatorioNaoInformado,
        SemTransportadoraObrigatoria,
        SemFreteObrigatorio,
        SemSaldoFlexSuficiente,
        BloqueioDeVendaProdutosComPrecoZerado,
        BloqueioDeItemComRentabilidadeRuim,
        ItemComQuantidadeZerada,
    }
}
