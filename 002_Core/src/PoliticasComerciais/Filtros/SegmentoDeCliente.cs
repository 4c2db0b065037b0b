/*
 * Matches an order by its client's segment id against a set of ids. The matching segment records
 * are loaded once at construction so that evaluations can present their names.
 */
using Core.Clientes.Segmentos;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class SegmentoDeCliente : Filtro
    {
        readonly HashSet<int> _segmentoIds;
        readonly List<ISegmentoClientes> _segmentoClientes;

        public SegmentoDeCliente(HashSet<int> ids, ISegmentoClienteGateway segmentoClienteGateway)
        {
            _segmentoIds = ids;
            _segmentoClientes = segmentoClienteGateway.BuscarSegmentosDeClientePorListaDeIds(_segmentoIds).ToList();

        }

        public HashSet<int> SegmentoIds => _segmentoIds;

        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            // A null order, client or segment id becomes 0, which matches only if 0 is among the
            // ids.
            var itemSegmentoId = item.Pedido?.Cliente?.SegmentoId ?? 0;
            return _segmentoIds.Contains(itemSegmentoId);
        }

        public override FiltroAvaliado Avaliar(IItemPedido item) => new SegmentoDeClienteAvaliado(this, EhSatisfeitoPor(item), _segmentoIds, _segmentoClientes);
    }
}
