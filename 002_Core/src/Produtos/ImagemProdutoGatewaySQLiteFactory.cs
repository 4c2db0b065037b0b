/*
 * Creates an image gateway bound to the company logged in at the moment Make is called.
 */
using Core.Infraestrutura.Utils;

namespace Core.Produtos
{
    public static class ImagemProdutoGatewaySQLiteFactory
    {
        public static ImagemProdutoGatewaySQLite Make()
        {
            return new ImagemProdutoGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);
        }
    }
}
