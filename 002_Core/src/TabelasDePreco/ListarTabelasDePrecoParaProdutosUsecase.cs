/*
 * Lists the active price tables of a represented company. When the collaborator has any restricted
 * table IDs, only those tables are kept; with no restriction, the full active list is returned.
 */
using Core.Colaboradores;
using Core.Produtos;
using System.Collections.Generic;
using System.Linq;

namespace Core.TabelasDePreco
{
    public class ListarTabelasDePrecoParaProdutosUsecase
    {
        private readonly IColaboradorTabelaPrecoGateway gatewayColaboradorTabela;
        private readonly ITabelaPrecoGateway gatewayTabela;

        public ListarTabelasDePrecoParaProdutosUsecase(IColaboradorTabelaPrecoGateway gatewayColaboradorTabela, ITabelaPrecoGateway gatewayTabela)
        {
            this.gatewayColaboradorTabela = gatewayColaboradorTabela;
            this.gatewayTabela = gatewayTabela;
        }

        public List<ITabelaPreco> Executar(int representadaID)
        {
            var tabelas = gatewayTabela.BuscarAtivas(representadaID).ToList();
            var restricoes = gatewayColaboradorTabela.BuscarIDsDasTabelasRestringidas(representadaID); 

            if (restricoes.Any())
            {
                // Example: active tables 2, 4 and 6 with restrictions {4} give only table 4.
                return tabelas.Where(tabela => restricoes.Contains(tabela.ID)).ToList();
            }

            return tabelas;
        }
    }
}
