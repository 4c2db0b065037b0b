/*
 * Delegate type returning the price tables available for a representada.
 */
using Core.Produtos;
using System.Collections.Generic;

namespace Core.TabelasDePreco
{
    public delegate IEnumerable<ITabelaPreco> ListarTabelasDePrecoParaProdutos(int representadaId);
}
