/*
 * Resolves the ArquivoImagemProduto record behind an ImagemProduto, restricted to the company ID
 * fixed when the gateway is constructed.
 */
using System.Linq;
using Core.Infraestrutura.Database;
using Core.Representadas;

namespace Core.Produtos
{
    public class ImagemProdutoGatewaySQLite
    {
        private readonly int _empresaID;

        public ImagemProdutoGatewaySQLite(int empresaID)
        {
            _empresaID = empresaID;
        }

        public ArquivoImagemProduto BuscarArquivoImagem(ImagemProduto imagemProduto)
        {
            // A null image short-circuits to null without touching the database.
            if (imagemProduto == null)
                return null;

            // Returns null when no file with that ArquivoID exists for this company.
            return MobileBD.bd.database
                            .Table<ArquivoImagemProduto>()
                            .FirstOrDefault(a => a.ID == imagemProduto.ArquivoID && 
                            a.EmpresaID == _empresaID);
        }
    }
}
