/*
 * Loads one order item's details on a background task and exposes them through two LiveData
 * values, a screen state that starts as loading and the mapped item model. Calling CarregarDados
 * fetches the order, builds its model, maps the item, then posts the model followed by the success
 * state.
 */
using Core.Infraestrutura.Threading;
using Core.Infraestrutura.Threading.Tasks;
using Core.Pedidos.DetalheItemOnline.Mappers;
using Core.Pedidos.DetalheItemOnline.Models;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.ItemPedido;
using System.Linq;
using Core.Infraestrutura;
using App.Droid.Utils.UI;
using AndroidX.Lifecycle;
using Core.Pedidos;

namespace App.Droid.Pedidos.DetalheItemOnline
{
    public class DetalheItemOnlineViewModelAndroid : ViewModel
    {
        private int _pedidoId;
        private int _itemPedidoId;

        /// <summary>
        /// Observers see the loading state until CarregarDados posts success.
        /// </summary>
        private MutableLiveData _estadoTela { get; } = new MutableLiveData(new LiveDataHolder<UiState>(UiState.Carregando.Criar()));
        public LiveData EstadoTela => _estadoTela;

        /// <summary>
        /// Holds a default model until loading completes.
        /// </summary>
        private MutableLiveData _informacoes { get; } = new MutableLiveData(new LiveDataHolder<DetalheItemOnlineModel>(default));
        public LiveData Informacoes => _informacoes;

        /// <summary>
        /// The item id comes before the order id here, the reverse of the field order.
        /// </summary>
        public DetalheItemOnlineViewModelAndroid(int itemPedidoId, int pedidoId)
        {
            _pedidoId = pedidoId;
            _itemPedidoId = itemPedidoId;
        }

        public void CarregarDados()
        {
            // PostValue is used below because this body runs off the main thread.
            TaskExceptions.TentarExecutar(AppTask.Run(() =>
            {
                Pedido pedido = PedidoService.ObterPedido(_pedidoId);
                // Null when no item has the given id, so the aggregator product id passed to the
                // mapper is then null.
                Core.Pedidos.ItemPedido? itemPedido = pedido.Itens.FirstOrDefault(item => item.ID == _itemPedidoId);

                (ModeloPedido? modeloPedido, ModeloPedidoInformacoesAdicionais? informacoesAdicionais) = pedido.CarregarModelo();
                ModeloItemPedido? modeloItemPedido = modeloPedido?.ObterItemPorId(_itemPedidoId);

                DetalheItemOnlineModel informacoes = DetalheItemOnlineMapper.Map(modeloPedido, modeloItemPedido, informacoesAdicionais, itemPedido?.ProdutoAgregadorId);

                // Posted before the success state so the model is queued ahead of it for
                // observers.
                _informacoes.PostValue(new LiveDataHolder<DetalheItemOnlineModel>(informacoes));
                _estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.Sucesso.Criar()));
            }));
        }
    }
}
