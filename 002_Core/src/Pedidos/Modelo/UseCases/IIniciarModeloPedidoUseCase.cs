/*
 * Builds a ModeloPedido in one of two ways. One overload takes an order and its items already
 * loaded, with the discount policy gateway passed in. The other takes only an order id. Feature
 * access for flex balance, ST configuration and the decimal-places beta is passed as booleans.
 */
using Core.PoliticasComerciais.Gateway;
using System.Collections.Generic;

namespace Core.Pedidos.Modelo.UseCases
{
    public interface IIniciarModeloPedidoUseCase
    {
        ModeloPedido Executar(Pedido pedido, List<Core.Pedidos.ItemPedido> itensPedido, bool temAcessoAoRecursoDeSaldoFlex, bool temAcessoAoRecursoDeConfiguracaoST, IPoliticaDeDescontosGateway politicaDeDescontosGateway, bool temAcessoAoBetaDeCasasDecimais);
        ModeloPedido Executar(int pedidoId, bool temAcessoAoRecursoDeConfiguracaoSt, bool temAcessoAoBetaDeCasasDecimais);
    }
}
