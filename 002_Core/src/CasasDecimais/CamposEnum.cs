/*
 * Identifies each numeric field whose number of decimal places can be configured, from prices,
 * quantities and stock to discounts, IPI, ST, totals, freight and flex balance. Every member has
 * an explicit value, consecutive from 0 to 22, so a stored number always maps to the same field
 * even if members are reordered.
 */
namespace Core.CasasDecimais
{
    public enum CamposEnum
    {
        PrecoTabela                 = 0,
        PrecoMinimo                 = 1,
        CotacaoMoeda                = 2,
        PrecoLiquido                = 3,
        ValorUnitarioComImpostos    = 4,
        Quantidade                  = 5,
        QuantidadeGradeV2           = 6,
        QuantidadeGradeV3           = 7,
        SaldoDeEstoque              = 8,
        MovimentacaoDeEstoque       = 9,
        DescontoDoVendedor          = 10,
        DescontoDePromocao          = 11,
        DescontoDePolitica          = 12,
        AliquotaIpi                 = 13,
        ValorIpi                    = 14,
        St                          = 15,
        TotalDoPedido               = 16,
        TotalDoPedidoEmProdutos     = 17,
        TotalDoItem                 = 18,
        TotalDoItemSemImpostos      = 19,
        ValorFrete                  = 20,
        ValorFreteUnitario          = 21,
        TotalSaldoFlex              = 22
    }
}
