/*
 * Catalog display modes: catalog view, list view, or one product at a time.
 */
namespace Core.Empresas
{
    public enum TipoVisualizacaoCatalogo
    {
        Catalogo,
        Listagem,
        ProdutoUnico
    }
}
