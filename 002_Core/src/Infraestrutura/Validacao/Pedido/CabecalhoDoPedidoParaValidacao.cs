/*
 * Bundles an order with its custom-field values so ValidacaoCabecalhoPedido and
 * ValidadorCampoCustom can check them together. Single-value fields pair each CampoCustom with one
 * CampoCustomPedido, and multi-value fields pair it with a sequence. The one-argument constructor
 * starts the single-value set as an empty array. Both constructors start the multi-value set as an
 * empty list that callers can replace through the setter.
 */
using Core.Pedidos;
using System.Collections.Generic;

namespace Core.Infraestrutura.Validacao.Pedido
{
    public class CabecalhoDoPedidoParaValidacao
    {
        public Pedidos.Pedido Pedido { get; }

        public IEnumerable<KeyValuePair<Pedidos.CamposCustom.CampoCustom, Pedidos.CamposCustom.CampoCustomPedido>> CamposCustomSimples { get; set; }

        public IEnumerable<KeyValuePair<Pedidos.CamposCustom.CampoCustom, IEnumerable<Pedidos.CamposCustom.CampoCustomPedido>>> CamposCustomMultiplo { get; set; }

        public CabecalhoDoPedidoParaValidacao(Pedidos.Pedido pedido)
            : this(pedido, new KeyValuePair<Pedidos.CamposCustom.CampoCustom, Pedidos.CamposCustom.CampoCustomPedido>[] { })
        {
        }

        public CabecalhoDoPedidoParaValidacao(Pedidos.Pedido pedido, IEnumerable<KeyValuePair<Pedidos.CamposCustom.CampoCustom, Pedidos.CamposCustom.CampoCustomPedido>> camposCustomSimples)
        {
            Pedido = pedido;
            CamposCustomSimples = camposCustomSimples;
            CamposCustomMultiplo = new List<KeyValuePair<Pedidos.CamposCustom.CampoCustom, IEnumerable<Pedidos.CamposCustom.CampoCustomPedido>>>();
        }
    }
}
