/*
 * Holds the item, order and additional-information models for editing an order item and derives
 * display labels from them. The labels are recomputed on every read. After
 * AtualizarInstanciaDoModelo replaces the order and item models, the labels reflect the new
 * instances; the additional-information model is not replaced there.
 */
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.ItemPedido;

namespace Core.Pedidos
{
    public class EdicaoItemPedidoViewModel
    {
        public ModeloItemPedido ModeloItemPedido;
        public ModeloPedido ModeloPedido;
        public ModeloPedidoInformacoesAdicionais ModeloPedidoInformacoesAdicionais;

        public EdicaoItemPedidoViewModel(ModeloItemPedido modeloItemPedido,
            ModeloPedido modeloPedido,
            ModeloPedidoInformacoesAdicionais modeloPedidoInformacoesAdicionais)
        {
            this.ModeloItemPedido = modeloItemPedido;
            this.ModeloPedido = modeloPedido;
            this.ModeloPedidoInformacoesAdicionais = modeloPedidoInformacoesAdicionais;
        }

        public void AtualizarInstanciaDoModelo(ModeloPedido modeloPedido, ModeloItemPedido modeloItemPedido)
        {
            this.ModeloPedido = modeloPedido;
            this.ModeloItemPedido = modeloItemPedido;
        }

        public string LabelIPI => this.ObterLabelIPI();
        private string ObterLabelIPI()
        {
            string label;

            // Only the exact string "P" gives the percent label. Any other value, null included,
            // gives the money label.
            if (this.ModeloItemPedido.TipoIpi == "P")
                label = "IPI (%)";
            else
                label = "IPI (R$)";

            return label;
        }

        public string LabelST => this.ObterLabelST();
        private string ObterLabelST()
        {
            // Without an ICMS-ST configuration, the label adds the product's own rate: AliquotaSt
            // 12 gives "ST (%) - A ST deste produto é 12%".
            if (this.ModeloItemPedido.ConfiguracaoIcmsSt != null)
                return "ST (%)";

            return $"ST (%) - A ST deste produto é {this.ModeloItemPedido.Produto.AliquotaSt}%";
        }

        public string LabelSubtotalDoItem => this.ObterLabelSubtotalDoItem();
        private string ObterLabelSubtotalDoItem()
        {
            // Items without saldo flex get a "Subtotal valor: " prefix. Items with it return only
            // the currency text.
            if (!this.ModeloItemPedido.PossuiSaldoFlex)
                return $"Subtotal valor: {this.ModeloPedido.SubtotalDoItemComMoeda(this.ModeloItemPedido)}";

            return this.ModeloPedido.SubtotalDoItemComMoeda(this.ModeloItemPedido);
        }

        public bool DeveExibirMensagemDePrecoMedio => this.ObterDeveExibirMensagemDePrecoMedio();
        private bool ObterDeveExibirMensagemDePrecoMedio()
        {
            return this.ModeloItemPedido.Produto.PrecosEspecificos;
        }
    }
}
