/*
 * Builds the list of price tables offered when editing an order item. It uses the client's own
 * linked tables when any exist. Otherwise it uses the active tables of the represented company,
 * filtered by the collaborator's restrictions. The table already chosen on the item is appended
 * when it is missing from that list, so it can still be shown.
 */
using Core.Clientes;
using Core.Colaboradores;
using Core.Produtos;
using System.Collections.Generic;
using System.Linq;

namespace Core.TabelasDePreco
{
    public class ListarTabelaDePrecoParaEditarItemPedidoUsecase : IListarTabelaDePrecoParaEditarItemPedidoUsecase
    {
        private ITabelaPrecoGateway gatewayTabelaPreco;
        private IClienteTabelaPrecoGateway gatewayClienteTabelaPreco;
        /// <summary>
        /// Built in the constructor from the same table gateway, so the fallback list reads the
        /// same data source.
        /// </summary>
        private ListarTabelasDePrecoParaProdutosUsecase listarTabelasDePrecoParaProduto;

        public ListarTabelaDePrecoParaEditarItemPedidoUsecase(IClienteTabelaPrecoGateway gatewayClienteTabelaPreco, IColaboradorTabelaPrecoGateway gatewayColaboradorTabelaPreco, ITabelaPrecoGateway gatewayTabelaPreco)
        {
            this.gatewayTabelaPreco = gatewayTabelaPreco;
            this.gatewayClienteTabelaPreco = gatewayClienteTabelaPreco;
            this.listarTabelasDePrecoParaProduto = new ListarTabelasDePrecoParaProdutosUsecase(gatewayColaboradorTabelaPreco, gatewayTabelaPreco);
        }

        public List<ITabelaPreco> Executar(int clienteID, int representadaID, int tabelaPrecoID = 0)
        {
            var tabelas = gatewayClienteTabelaPreco.BuscarTabelasDePreco(clienteID, representadaID);
            if (clienteNaoTemRestricoes(tabelas))
            {
                tabelas = listarTabelasDePrecoParaProduto.Executar(representadaID);
            }

            // Example: if tables 3 and 5 are listed and the item uses 7, table 7 is fetched and
            // added last. With ID 0, nothing is added.
            if (tabelaSelecionadaNoItemPedidoNaoEstiverNaLista(tabelaPrecoID, tabelas))
            {
                tabelas.Add(gatewayTabelaPreco.ObterPorID(tabelaPrecoID));
            }

            return tabelas;
        }

        private static bool tabelaSelecionadaNoItemPedidoNaoEstiverNaLista(int tabelaPrecoID, List<ITabelaPreco> tabelas)
        {
            if (tabelaPrecoID == 0)
            {
                return false;
            }

            return tabelas.Where(tabela => tabela.ID == tabelaPrecoID).Count() == 0;
        }

        private static bool clienteNaoTemRestricoes(List<ITabelaPreco> tabelas)
        {
            return tabelas.Count() == 0;
        }
    }
}
