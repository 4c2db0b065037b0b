/*
 * Android ViewModel over the core EdicaoItemPedidoViewModel. Binding properties and model updates
 * are forwarded to the core view model, and the current ItemPedido is held in a MutableLiveData
 * wrapped in a LiveDataHolder. AtualizarFallback copies stored fallback values onto the catalog
 * controller's item, then asks the controller to update that item with the fallback quantity.
 */
using System.Linq;
using AndroidX.Lifecycle;
using Core.Pedidos;
using Core.Pedidos.CatalogoProdutos;
using Core.Produtos;
using Java.Interop;
using App.Droid.Utils.UI;

namespace App.Droid.Pedidos.EdicaoItemPedidoPacote
{
    public class EdicaoItemPedidoViewModelAndroid : ViewModel
    {

        private readonly EdicaoItemPedidoViewModel _viewModel;
        private readonly CatalogoProdutosController _controller;

        /// <summary>
        /// Holds the values to push into the catalog item. AtualizarFallback treats zero, empty or
        /// null members as unset.
        /// </summary>
        public ItemPedidoFallbackModel FallbackModel;

        public LiveData ItemPedido
        {
            get { return _itemPedido; }
        }

        public void AtualizarItemPedido(ItemPedido itemPedido)
        {
			// PostValue delivers the value on the main thread later, so a BuscarItemPedido call
			// made right after may still return the previous item.
			_itemPedido.PostValue(new LiveDataHolder<ItemPedido>(itemPedido));
        }

        public ItemPedido BuscarItemPedido()
        {
            // Unwraps the holder. Before any update the holder contains null, so this returns
            // null.
            var itemPedido = _itemPedido.Value.JavaCast<LiveDataHolder<ItemPedido>>();
            return itemPedido?.Value;
        }

        private MutableLiveData _itemPedido { get; } = new MutableLiveData(new LiveDataHolder<ItemPedido>(null));

        public EdicaoItemPedidoViewModelAndroid(Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido modeloItemPedido, Core.Pedidos.Modelo.ModeloPedido modeloPedido, CatalogoProdutosController catalogoProdutosController)
        {
            _viewModel = new EdicaoItemPedidoViewModel(modeloItemPedido, modeloPedido, null);
            _controller = catalogoProdutosController;
            FallbackModel = new ItemPedidoFallbackModel();
        }

        /// <summary>
        /// Does nothing when there is no controller, when the quantity is not a multiple of
        /// produto.Multiplo (null counts as 1), or when the controller finds no catalog item. For
        /// example, with Multiplo 6, a quantity of 10 leaves remainder 4 and stops, while 12 leaves
        /// remainder 0 and continues.
        /// </summary>
        public void AtualizarFallback(Produto produto)
        {
            if (_controller == null)
            {
                return;
            }

            var quantidade = FallbackModel.Quantidade;
            if (quantidade % (produto.Multiplo ?? 1) != 0)
            {
                return;
            }

            var itemCatalogo = _controller?.ObterItemCatalogo(produto);
            if (itemCatalogo == null)
            {
                return;
            }

            // Each fallback value overwrites the catalog item only when it is set, so a zero
            // fallback price keeps the catalog's own price.
            if (FallbackModel.TabelaPrecoId != 0)
            {
                itemCatalogo.ItemPedido.TabelaPrecoID = FallbackModel.TabelaPrecoId;
            }

            if (FallbackModel.ProdutoPrecoTabela != 0)
            {
                itemCatalogo.ItemPedido.ProdutoPrecoTabela = FallbackModel.ProdutoPrecoTabela;
            }

            if (FallbackModel.PrecoFinal != 0)
            {
                itemCatalogo.ItemPedido.PrecoFinal = FallbackModel.PrecoFinal;
            }

            if (FallbackModel.AliquotaST != 0)
            {
                itemCatalogo.ItemPedido.ST = FallbackModel.AliquotaST;
            }

            if (FallbackModel.DescontosEAcrescimosDoVendedor.Any())
            {
                itemCatalogo.ItemPedido.Descontos = FallbackModel.DescontosEAcrescimosDoVendedor;
            }

            if (FallbackModel.InformacoesAdicionais != null)
            {
                itemCatalogo.ItemPedido.InformacoesAdicionais = FallbackModel.InformacoesAdicionais;
            }

            _controller?.AtualizarDadosDoItem(itemCatalogo, FallbackModel.Quantidade);

		}
        #region BindingProperties
        /// <summary>
        /// Read straight from the core view model on each access.
        /// </summary>
        public string LabelIPI => _viewModel.LabelIPI;

        public string LabelST => _viewModel.LabelST;

        public string LabelSubtotalDoItem => _viewModel.LabelSubtotalDoItem;

        public bool DeveExibirMensagemDePrecoMedio => _viewModel.DeveExibirMensagemDePrecoMedio;

        #endregion

        #region Métodos de interação com BackEnd
        public void AtualizarInstanciaDoModelo(Core.Pedidos.Modelo.ModeloPedido modeloPedido, Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido modeloItemPedido)
        {
            _viewModel.AtualizarInstanciaDoModelo(modeloPedido, modeloItemPedido);
        }

        #endregion        
    }
}
