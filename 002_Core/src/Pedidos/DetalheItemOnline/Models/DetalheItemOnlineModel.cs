/*
 * Gathers what an item detail screen shows about one order item. Most values are preformatted
 * strings, and the order and item model objects are kept beside them. ItensGrade holds one entry
 * per grade row, while DescontoDaPromocao and DescontoDaPolitica hold one label and value pair per
 * discount. The boolean fields decide whether the flex balance, the profitability level and a "see
 * more" button are shown.
 */
namespace Core.Pedidos.DetalheItemOnline.Models
{
    using System.Collections.Generic;
    using Core.Pedidos.Modelo;
    using Core.Pedidos.Modelo.ItemPedido;
    using Core.Pedidos.Rentabilidade;

    public class DetalheItemOnlineModel
    {
        public string TituloTela { get; set; }
        public string ProdutoNome { get; set; }
        public string ProdutoCodigo { get; set; }
        public VersaoGrade VersaoGrade { get; set; }
        public string PrecoLiquido { get; set; }
        public string PrecoTabela { get; set; }
        public string Tributacoes { get; set; }
        public string Observacao { get; set; }
        public string InformacoesAdicionais { get; set; }
        public string Cotacao { get; set; }
        public string SaldoFlex { get; set; }
        public string SubTotal { get; set; }
        public string DescontosEAcrescimosDoVendedor { get; set; }
        public string TipoTotal { get; set; }
        public string QuantidadeTotal { get; set; }
        public string CaminhoDaImagem { get; set; }
        public List<DetalheItemGradeModel> ItensGrade { get; set; }
        public string ProdutoMoeda { get; set; }
        public bool PossuiAcessoAoSaldoFlex { get; set; }
        public List<DetalheItemDescontoModel> DescontoDaPromocao { get; set; }
        public List<DetalheItemDescontoModel> DescontoDaPolitica { get; set; }
        public string DescontoCupomEcommerce { get; set; }
        public RentabilidadeEnum Rentabilidade { get; set; }
        /// <summary>
        /// Rentabilidade always carries a level; this flag decides separately whether that level is
        /// displayed.
        /// </summary>
        public bool ExibirRentabilidade { get; set; }
        public bool DeveExibirBotaoVerMais { get; set; }
        public ModeloPedido ModeloPedido { get; set; }
        public ModeloItemPedido ModeloItemPedido { get; set; }
    }
}
