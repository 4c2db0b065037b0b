/*
 * Filters order items by the client's person type. A client type that is null or blank never
 * matches; any other type matches only if the configured set contains it.
 */
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class TipoDePessoaDoCliente : Filtro
    {
        private readonly HashSet<string> _tiposDePessoaDoCliente;
        public TipoDePessoaDoCliente(HashSet<string> tipos)
        {
            _tiposDePessoaDoCliente = tipos;
        }

        public HashSet<string> TiposDePessoaDoCliente { get { return _tiposDePessoaDoCliente; } }

        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            // The null-conditional chain means an item with no order or no client returns false
            // instead of throwing; for example, a type of "   " also gives false.
            return !string.IsNullOrWhiteSpace(item.Pedido?.Cliente?.Tipo) && _tiposDePessoaDoCliente.Contains(item.Pedido.Cliente.Tipo);
        }

        /// <summary>
        /// Hands the evaluation result and the configured set to the result object, which later
        /// turns the set into display names.
        /// </summary>
        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            return new TipoDePessoaDoClienteAvaliado(this, EhSatisfeitoPor(item), _tiposDePessoaDoCliente);
        }
    }
}
