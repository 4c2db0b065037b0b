/*
 * A filter that accepts items whose order uses one of the given payment conditions. The
 * conditions' records are fetched once in the constructor and handed to each evaluation result
 * along with the id set.
 */
using Core.CondicoesDePagamento;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class CondicaoDePagamento: Filtro
    {
        private readonly HashSet<int> _idsCondicoesDePagamento;
        private readonly int _representadaId;
        private readonly List<ICondicaoPagamento> _condicaoPagamentos;
        public CondicaoDePagamento(HashSet<int> ids, int representadaId, ICondicaoPagamentoGateway condicaoPagamentoGateway)
        {
            _idsCondicoesDePagamento = ids;
            _representadaId = representadaId;
            // ToList forces the query now, so each Avaliar reuses this list instead of querying
            // again.
            _condicaoPagamentos = condicaoPagamentoGateway.BuscarCondicoesDePagamentoPorListaDeIds(ids, _representadaId).ToList();
        }
        public HashSet<int> IdsCondicoesDePagamento { get => _idsCondicoesDePagamento; }

        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            return _idsCondicoesDePagamento.Contains(item.Pedido.CondicaoPagamentoID);
        }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            return new CondicaoDePagamentoAvaliado(this, EhSatisfeitoPor(item), _idsCondicoesDePagamento, _representadaId, _condicaoPagamentos);
        }
    }
}
