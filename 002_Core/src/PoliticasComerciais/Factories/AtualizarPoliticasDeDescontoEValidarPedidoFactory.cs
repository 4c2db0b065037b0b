/*
 * Composes the update-and-validate use case from the policy update use case built for empresaId
 * and an order integrity validator whose factory takes no company ID.
 */
using Core.PoliticasComerciais.Usecases;
using Core.Pedidos;

namespace Core.PoliticasComerciais.Factories
{
    public static class AtualizarPoliticasDeDescontoEValidarPedidoFactory
    {
        public static AtualizarPoliticasDeDescontoEValidarPedido Make(int empresaId) => 
            new AtualizarPoliticasDeDescontoEValidarPedido
            (
                AtualizarPoliticasDeDescontoDoPedidoFactory.Make(empresaId),
                ValidarIntegridadeDoPedidoFactory.Make()
            );
    }
}
