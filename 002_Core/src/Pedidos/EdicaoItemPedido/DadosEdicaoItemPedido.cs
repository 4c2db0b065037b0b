/*
 * Carries the values an item edit screen binds to: visibility flags, color strings and formatted
 * text for gross weight, average price per kilo, stock quantity, subtotal, flex balance, quantity
 * and net price. Only SaldoFlex and PesoBrutoTotal keep raw numbers beside their formatted forms.
 */
namespace Core.Pedidos.EdicaoItemPedido
{
    using Calculos;

    public class DadosEdicaoItemPedido
    {
        public bool DeveMostrarPesoBruto { get; set; }
        public decimal? PesoBrutoTotal { get; set; }
        public bool VisibilidadeTotalPesoBrutoPedido { get; set; }
        public bool VisibilidadePainelPesoMedioPorKilo { get; set; }
        public string PesoBrutoTotalFormatado { get; set; }
        public string CampoPrecoMedioPorKiloFormatado { get; set; }
        public bool VisibilidadeQuantidadeProdutosEstoque { get; set; }
        public string CorQuantidadeProdutosEstoque { get; set; }
        public string CorQuantidadeDoProduto { get; set; }
        public string QuantidadeProdutosEstoqueFormatado { get; set; }
        public string SubtotalItemPedidoFormatado { get; set; }
        public decimal SaldoFlex { get; set; }
        public string SaldoFlexFormatado { get; set; }
        public string QuantidadeFormatada { get; set; }
        
        /// <summary>
        /// Feeds an input box. A quantity formatted as exactly "0" becomes empty so the field
        /// starts blank. Any other text, including null or "0,00", passes through unchanged.
        /// </summary>
        public string QuantidadeFormatadaParaInput
        {
            get
            {
                return this.QuantidadeFormatada == "0"
                    ? string.Empty
                    : this.QuantidadeFormatada;
            }
        }
        
        public string PrecoLiquidoFormatadoComMoeda { get; set; }
        public string Unidade { get; set; }
    }
}
