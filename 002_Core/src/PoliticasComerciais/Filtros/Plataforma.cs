/*
 * Matches items whose order came from one of the selected platforms. It compares the order's
 * origin code against keys converted from the platform identifiers.
 */
using System.Collections.Generic;
using Core.Pedidos;

namespace Core.PoliticasComerciais.Filtros
{
    public class Plataforma : Filtro
    {
        private readonly HashSet<int> _plataformas;
        private readonly HashSet<string> _plataformasIds;

        public Plataforma(HashSet<string> plataformas)
        {
            _plataformasIds = plataformas;
            // Both forms are kept: the integer keys for matching and the original strings for
            // presentation.
            _plataformas = FiltroPlataformaEnum.ObterChavesDasPlataformas(plataformas);
        }

        public HashSet<int> Plataformas => _plataformas;

        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            // An order with no origin is treated as 0.
            var pedidoPlataforma = item.Pedido.Origem ?? 0;
            return _plataformas.Contains(pedidoPlataforma);
        }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            return new PlataformaAvaliada(this, EhSatisfeitoPor(item), _plataformasIds);
        }
    }
}
