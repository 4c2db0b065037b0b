/*
 * Lists the items of an order that carry a given policy rule, along with how many items the order
 * has in all. The factory wires the item lookup to the order gateway as a delegate, so the use
 * case only knows how to fetch items by order id.
 */
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Usecases
{
    public static class ObterItensComDescontosDescontoEmLoteFactory
    {
        public static ObterItensComDescontosDescontoEmLoteUseCase Make(IPedidoGateway pedidoGateway)
        {
            ObterItensDoPedido obterItensDoPedido = pedidoId => pedidoGateway.ObterPorId(pedidoId).Itens;
            return new ObterItensComDescontosDescontoEmLoteUseCase(obterItensDoPedido);
        }
    }

    public class ObterItensComDescontosDescontoEmLoteUseCase
    {
        private readonly ObterItensDoPedido _obterItensDoPedido;

        public ObterItensComDescontosDescontoEmLoteUseCase(ObterItensDoPedido obterItensDoPedido)
        {
            _obterItensDoPedido = obterItensDoPedido;
        }

        public (List<IItemPedido> Itens, int quantidadeTotalDeItens) Executar(int pedidoId, int regraId)
        {
            List<IItemPedido> itensComOsDescontos = new List<IItemPedido>();
            var itensDoPedido = _obterItensDoPedido(pedidoId);
            foreach (var item in itensDoPedido)
            {
                // An item counts when any of its applied rules has the given RegraID.
                var regra = item.RegrasItemPedidoPolitica.ToList().
                    Exists(x => x.RegraID == regraId);
                if (regra)
                    itensComOsDescontos.Add(item);
            }
            // E.g. an order of 5 items with the rule on 2 returns those 2 items and 5.
            return (itensComOsDescontos, itensDoPedido.Count());
        }
    }
}
