/*
 * Signals that no price table is available. One message is built from the client and represented
 * company IDs, the other from a product's ID, name and represented company.
 */
using Core.Produtos;
using System;

namespace Core.TabelasDePreco
{
    public class TabelasPrecoInexistenteException : Exception
    {
        public TabelasPrecoInexistenteException(int clienteID, int representadaID)
            : base(String.Format("Não existem tabelas de preco para o cliente com ID `{0}` na representada com ID `{1}` ", clienteID, representadaID))
        {
        }
        public TabelasPrecoInexistenteException(IProduto produto)
            : base(String.Format("Não existem tabelas de preço para o produto {0}-{1} na representada {2}",
            produto.ID, produto.Nome, produto.RepresentadaID))
        { 
        }
    }
}
