/*
 * Identifies the standard rows and actions of the order edit screen: issue date, customer,
 * payment, freight and delivery rows, and actions such as generate, duplicate, send, PDF and
 * cancel quote. Values follow declaration order from 0, so inserting a member shifts every later
 * number.
 */
namespace Core.Pedidos
{
    public enum RowCamposPadraoEdicaoPedidoEnum
    {
        RowDataEmissao,
        RowTipoPedido,
        RowVendedor,
        RowContato,
        RowCondicaoPagamento,
        RowUltimaCondicaoPagamento,
        RowFormaPagamento,
        RowValorDoFrete,
        RowTransportadora,
        RowEnderecoDeEntrega,
        RowRastreamento,
        RowCamposCustom,
        RowCliente,
        RowRepresentada,
        InformacoesAdicionais,
        GerarPedido,
        DuplicarPedido,
        EnviarParaOSistemaOnline,
        EnviarPorEmail,
        VerEmPdf,
        CancelarOrcamento
        
    }
}
