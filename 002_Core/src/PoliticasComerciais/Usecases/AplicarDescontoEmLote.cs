/*
 * Sets one editable rule's discount on every item of an order, then recalculates the order. The
 * rule is looked up among the policies the gateway associates with the order, and the value is
 * turned into a DescontoDePolitica. Its Aplicado value is written into each matching item entry,
 * and the order is then passed to AtualizarPoliticasDeDescontoEValidarPedido, whose result is
 * returned.
 */
using Core.PoliticasComerciais.Gateway;
using Core.Pedidos;
using System;
using Core.Pedidos.Calculos;
using System.Linq;

namespace Core.PoliticasComerciais.Usecases
{
    public class AplicarDescontoEmLote
    {
        private readonly IPedidoGateway _pedidoGateway;
        private readonly IPoliticaDeDescontosGateway _politicaDeDescontosGateway;
        private readonly AtualizarPoliticasDeDescontoEValidarPedido _atualizarPoliticasDeDescontoEValidarPedido;
        public AplicarDescontoEmLote(
            IPedidoGateway pedidoGateway, 
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            AtualizarPoliticasDeDescontoEValidarPedido atualizarPoliticasDeDescontoEValidarPedido)
        {
            _pedidoGateway = pedidoGateway;
            _politicaDeDescontosGateway = politicaDeDescontosGateway;
            _atualizarPoliticasDeDescontoEValidarPedido = atualizarPoliticasDeDescontoEValidarPedido;
        }

        /// <summary>
        /// Loads the order by id and hands it to the overload; the gateway decides what happens for
        /// an unknown id.
        /// </summary>
        public IPedido Executar(int pedidoId, int regraId, decimal desconto)
        {
            return Executar(_pedidoGateway.ObterPorId(pedidoId), regraId, desconto);
        }

        public IPedido Executar(IPedido pedido, int regraId, decimal desconto)
        {
            var politicas = _politicaDeDescontosGateway.ObterPoliticasAssociadasAoPedido(pedido);

            var regra = ObterARegra(regraId, politicas);

            // An unknown rule id and a rule from a policy not linked to this order both end up
            // here, before anything on the order is changed.
            if (regra == null)
            {
                throw new Exception("A regra não existe ou não está associada ao pedido");
            }

            if (!regra.Editavel)
            {
                throw new Exception("O desconto desta regra não é editável");
            }

            // Make receives the whole rule, so the value stored below is whatever Aplicado yields
            // for that rule, not necessarily the raw argument.
            var descontoDePolitica = DescontoDePolitica.Make(regra, desconto);

            foreach (var regraItemPedido in pedido.Itens.SelectMany(item => item.RegrasItemPedidoPolitica).Where(regraItemPedido => regraItemPedido.RegraID == regraId))
            {
                regraItemPedido.Desconto = descontoDePolitica.Aplicado;
            }
            // Assigns each list back to itself so that the item's setter runs after the in-place
            // edits above.
            foreach (var item in pedido.Itens) {
                item.RegrasItemPedidoPolitica = item.RegrasItemPedidoPolitica;
            }

            return _atualizarPoliticasDeDescontoEValidarPedido.Executar(pedido);
        }

        private static DescontosEmLote.RegraDeDescontoStruct ObterARegra(int regraId, System.Collections.Generic.IEnumerable<DescontosEmLote.PoliticaDeDescontoStruct> politicas)
        {
            // If the same id appears in more than one policy, the first match is used.
            return politicas.SelectMany(politica => politica.Regras).FirstOrDefault(regra => regra.RegraId == regraId);
        }
    }
}
