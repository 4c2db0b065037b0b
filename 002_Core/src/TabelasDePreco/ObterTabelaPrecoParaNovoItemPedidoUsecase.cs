/*
 * Chooses the price table for a new order item. It checks the given last item, or the order's
 * first item when none is given, and uses that item's table if it is allowed for the order's
 * client and represented company. Otherwise it uses the first allowed table.
 */
using Core.Pedidos;
using System.Linq;

namespace Core.TabelasDePreco
{
    public class ObterTabelaPrecoParaNovoItemPedidoUsecase
    {
        private readonly IPedido pedido;
        private readonly ITabelaPrecoGateway tabelaPrecoGateway;

        private readonly IListarTabelaDePrecoParaEditarItemPedidoUsecase listarTabelasPrecoUsecase;

        public ObterTabelaPrecoParaNovoItemPedidoUsecase(ITabelaPrecoGateway tabelaPrecoGateway, IListarTabelaDePrecoParaEditarItemPedidoUsecase listarUsecase, IPedido pedido)
        {
            this.tabelaPrecoGateway = tabelaPrecoGateway;
            this.listarTabelasPrecoUsecase = listarUsecase;
            this.pedido = pedido;
        }

        public ITabelaPreco Executar(IItemPedido ultimoItemPedidoAdicionado = null)
        {
            if (ultimoItemPedidoAdicionado != null)
            {
                return ObterTabelaComPermissaoValidaParaItemPedido(ultimoItemPedidoAdicionado);
            }

            var itemPedido = pedido.Itens.FirstOrDefault();
            return ObterTabelaComPermissaoValidaParaItemPedido(itemPedido);
        }

        private ITabelaPreco ObterTabelaComPermissaoValidaParaItemPedido(IItemPedido itemPedido)
        {
            // Called without a table ID, so the list holds only allowed tables and never an
            // appended item table.
            var tabelasPermitidas = listarTabelasPrecoUsecase.Executar(pedido.ClienteID, pedido.RepresentadaID);

            if (TemPermissaoAUltimaTabelaSelecionada(tabelasPermitidas, itemPedido))
            {
                return tabelaPrecoGateway.ObterPorID(itemPedido.TabelaPrecoID);
            }

            // First throws when the allowed list is empty. An order with no items also lands here.
            return tabelasPermitidas.First();
        }

        private bool TemPermissaoAUltimaTabelaSelecionada(System.Collections.Generic.List<ITabelaPreco> tabelasPermitidas, IItemPedido ultimoItem)
        {
            return ultimoItem != null && tabelasPermitidas.Exists(tabela => tabela.ID == ultimoItem.TabelaPrecoID);
        }
    }
}
