/*
 * Product sort orders; only one value, 0, exists, and it is the default for
 * IProdutoGateway.Buscar.
 */
namespace Core.Produtos
{
    public enum OrdenacaoDeProdutos
    {
        PorCodigoENomeDoProduto = 0
    }
}
