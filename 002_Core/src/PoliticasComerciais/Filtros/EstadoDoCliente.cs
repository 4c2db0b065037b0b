/*
 * Matches an order item when the customer state abbreviation on its order is in a configured set.
 * Its result can show the full state names through a supplied lookup delegate.
 */
using System.Collections.Generic;
using Core.Pedidos;

namespace Core.PoliticasComerciais.Filtros
{
    public class EstadoDoCliente : Filtro
    {
        private readonly HashSet<string> _siglas;
        private EstadoDoClienteAvaliado.ObterNomeDoEstadoPelaSigla _obterNomeDoEstadoPelaSigla;

        public EstadoDoCliente(HashSet<string> siglas,
            EstadoDoClienteAvaliado.ObterNomeDoEstadoPelaSigla obterNomeDoEstadoPelaSigla)
        {
            _obterNomeDoEstadoPelaSigla = obterNomeDoEstadoPelaSigla;
            _siglas = siglas;
        }

        public HashSet<string> Siglas => _siglas;

        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            // Null or blank states become the empty string, so Contains never receives null.
            var estadoCliente = !string.IsNullOrWhiteSpace(item.Pedido.ClienteEstado) ? item.Pedido.ClienteEstado : string.Empty;
            return _siglas.Contains(estadoCliente);
        }

        public override FiltroAvaliado Avaliar(IItemPedido item) =>
            new EstadoDoClienteAvaliado(this, EhSatisfeitoPor(item), _obterNomeDoEstadoPelaSigla, _siglas);
    }
}
