/*
 * Select list of carriers for an order. Make loads the logged company's carriers in name order and
 * turns them into items. An instance then either copies the order's carrier into the selection, or
 * writes the selected carrier's ID and name back to the order.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;
using Core.Pedidos;

namespace Core.Transportadoras
{
    public class TransportadoraViewModel : SelectViewModel
    {
        private TransportadoraViewModel() : base("Transportadora", true)
        {
        }

        public static TransportadoraViewModel Make()
        {
            var transportadoras = TransportadoraGatewaySQLiteFactory.Make().Buscar();

            var viewmodel = new TransportadoraViewModel();

            viewmodel.AdicionarItens(ConverterTransportadorasEmViewModels(transportadoras));

            return viewmodel;
        }

        private static IEnumerable<SelectItemViewModel> ConverterTransportadorasEmViewModels(IEnumerable<Transportadora> transportadoras)
        {
            // Each item keeps the carrier ID, its name and its position in the sorted list, and
            // starts unselected.
            return transportadoras.Select((t, i) => new SelectItemViewModel(t.ID, t.Nome, i, false));
        }

        public void ObterDoPedido(Pedido pedido)
        {
            SelecionarItemOuDefault(pedido.TransportadoraID);
        }

        public void AtribuirAoPedido(Pedido pedido)
        {
            var itemSelecionado = Selecionado;
            pedido.TransportadoraID = itemSelecionado.Id;
            pedido.TransportadoraNome = itemSelecionado.Texto;
        }
    }
}
