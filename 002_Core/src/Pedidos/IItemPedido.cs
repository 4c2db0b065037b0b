/*
 * Describes one order line. It carries quantity, price and discount data, along with product
 * attributes copied onto the item, such as code, name, unit, IPI, currency and dimensions. It also
 * links back to its order and product. Nearly every member is settable, so use cases can change an
 * item in memory before an IItemPedidoGateway saves it. Discounts are tracked per source, with
 * policy rules and promotion rules kept in separate collections.
 */
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Produtos;
using System.Collections.Generic;

namespace Core.Pedidos
{
    public interface IItemPedido
    {
        int ID { get; set; }
        decimal Quantidade { get; set; }
        string GradeString { get; set; }
        string DescontosString { get; set; }
        /// <summary>
        /// The discounts as numbers, kept next to DescontosString. Both are settable on their own,
        /// so the interface does nothing to keep them in step.
        /// </summary>
        List<decimal> Descontos { get; set; }
        decimal? TotalSaldoFlex { get; set; }
        decimal PrecoFinal { get; set; }
        decimal? PrecoMinimo { get; set; }
        decimal CotacaoMoeda { get; set; }
        string InformacoesAdicionais { get; set; }
        bool Excluido { get; set; }
        string ProdutoCodigo { get; set; }
        string ProdutoNome { get; set; }
        decimal ProdutoPrecoTabela { get; set; }
        decimal? ProdutoComissao { get; set; }
        string ProdutoUnidade { get; set; }
        decimal? ProdutoIPI { get; set; }
        decimal? ST { get; set; }
        int? ConfiguracaoICMSSTID { get; set; }
        /// <summary>
        /// Get-only, unlike the other product fields, so callers cannot assign the NCM id through
        /// this interface.
        /// </summary>
        int? ProdutoNcmId { get; }
        string ProdutoTipoIPI { get; set; }
        string ProdutoMoeda { get; set; }
        int? ProdutoAgregadorId { get; set; }
        string QuantidadeGradeString { get; set; }
        int PedidoID { get; set; }
        int ProdutoID { get; set; }
        int TabelaPrecoID { get; set; }
        int EmpresaID { get; set; }
        IEnumerable<IRegraItemPedido> RegrasItemPedidoPolitica { get; set; }
        IEnumerable<IRegraItemPedido> RegrasItemPedidoPromocao { get; set; }
        /// <summary>
        /// Read-only discount values split by source: promotions here and policies on the next
        /// line. They sit beside the settable rule collections above.
        /// </summary>
        IEnumerable<decimal> DescontosDePromocoes { get; }
        IEnumerable<decimal> DescontosDePoliticas { get; }
        int? CategoriaId { get; set; }
        decimal? ProdutoPesoBruto { get; set; }
        decimal? ProdutoMultiplo { get; set; }
        decimal? ProdutoAltura { get; set; }
        decimal? ProdutoLargura { get; set; }
        decimal? ProdutoComprimento { get; set; }
        bool? ProdutoPesoDimensoesUnitario { get; set; }
        IPedido Pedido { get; set; }
        IProduto Produto { get; }
        decimal? ValorFreteUnitario { get; set; }
        IItemPedido Clone();
        bool ProdutoPossuiPesoEDimensoesUnitarias();
        bool IsNovoRegistro();
        int? ProdutoGradeSnapshotID { get; set; }
        string GrupoGrades { get; set; }
    }
}
