/*
 * Matches an order when any of its tag ids is among the filter's tag ids, and returns a
 * TagDeClientesAvaliado carrying the ids and the tag gateway.
 */
using Core.Clientes.TagDeClientes;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class TagDeClientes : Filtro
    {
        readonly HashSet<int> _ids;
        readonly ITagDeClientesGateway _gateway;
        readonly IVinculoDeTagDeClientesGateway _vinculoDeTagDeClientesGateway;

        public TagDeClientes(HashSet<int> ids, ITagDeClientesGateway gateway,
                             IVinculoDeTagDeClientesGateway vinculoDeTagGateway)
        {
            _ids = ids;
            _gateway = gateway;
            _vinculoDeTagDeClientesGateway = vinculoDeTagGateway;
        }

        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            // The verdict is cached by this filter's hash code alone, so the same filter instance
            // reuses its first answer for later items.
            return Cached.Get("TagDeClientes.EhSatisfeitoPor", new List<object> { GetHashCode() }, () =>
            {
                // An order with no tags yields false.
                return item.Pedido.IdsDasTags.Any(x => _ids.Contains(x));
            }, "CalculadoraDeDesconto");
        }

        public override FiltroAvaliado Avaliar(IItemPedido item) => new TagDeClientesAvaliado(this, EhSatisfeitoPor(item),
                                                                                              _ids, _gateway);
    }
}
