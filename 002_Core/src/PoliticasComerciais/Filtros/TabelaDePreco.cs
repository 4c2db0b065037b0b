/*
 * Matches an item by its price table id against a set of ids. The matching tables of the given
 * representada are loaded once at construction so that evaluations can present their names.
 */
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;
using Core.TabelasDePreco;

namespace Core.PoliticasComerciais.Filtros
{
    public class TabelaDePreco : Filtro
    {
        readonly HashSet<int> _tabelaDePrecoIds;
        int _representadaId;
        List<ITabelaPreco> _tabelaDePrecos;

        public TabelaDePreco(HashSet<int> ids, int representadaId, ITabelaPrecoGateway tabelaPrecoGateway)
        {
            _tabelaDePrecoIds = ids;
            _representadaId = representadaId;
            // ToList runs the gateway query immediately, and every TabelaDePrecoAvaliada created
            // later shares this one list.
            _tabelaDePrecos = tabelaPrecoGateway.BuscarTabelasDePrecoPorListaDeIds(_representadaId, _tabelaDePrecoIds).ToList();
        }

        public HashSet<int> TabelaDePrecoIds => _tabelaDePrecoIds;

        protected override bool EhSatisfeitoPor(IItemPedido item) => _tabelaDePrecoIds.Contains(item.TabelaPrecoID);

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            return new TabelaDePrecoAvaliada(this, EhSatisfeitoPor(item), _representadaId, _tabelaDePrecoIds, _tabelaDePrecos);
        }
    }
}
