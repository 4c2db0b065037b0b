/*
 * A filter that accepts items whose order belongs to one of the given clients. ClienteAvaliado
 * keeps the set and the order's client, so Apresentar can name that client when it is in the set.
 */
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class Cliente: Filtro
    {
        private readonly HashSet<int> _clientesIds;
        public Cliente(HashSet<int> ids)
        {
            // Keeps the caller's set itself, not a copy, so changes made to it afterwards change
            // what matches.
            _clientesIds = ids;
        }
        public HashSet<int> ClientesIds { get => _clientesIds;}
        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            return _clientesIds.Contains(item.Pedido.ClienteID);
        }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            return new ClienteAvaliado(this, EhSatisfeitoPor(item), _clientesIds, item.Pedido.Cliente);
        }
    }

    public class ClienteAvaliado: FiltroAvaliado
    {
        public const string Nomes = "nomes";
        private readonly HashSet<int> _ids;
        private readonly Clientes.ICliente _clienteDoPedido;
        public ClienteAvaliado(Filtro filtro, bool satisfeito, HashSet<int> ids, Clientes.ICliente clienteDoPedido) : base(filtro, satisfeito, false)
        {
            _ids = ids;
            _clienteDoPedido = clienteDoPedido;
        }

        public override IDictionary<string, object> Apresentar()
        {
            // A one-element array with the client's RazaoSocial when the client is in the set,
            // otherwise an empty array.
            return new Dictionary<string, object>() { 
                { Nomes, _ids.Contains(_clienteDoPedido.ID) ?
                  new string[] { _clienteDoPedido.RazaoSocial } :
                  new string[] { } },
            };
        }
    }
}
