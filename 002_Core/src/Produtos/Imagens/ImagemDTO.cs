/*
 * Holds a product image record and derives the file extension from its URL, returning an empty
 * string when the URL is null or empty.
 */
using SQLite;
using System.IO;

namespace Core.Produtos.Imagens
{
    public class ImagemDTO
    {
        public int Id { get; set; }

        public int ProdutoId { get; set; }

        public string ImagemUrl { get; set; }

        public string ExtensaoImagem
        {
            get
            {
                if (string.IsNullOrEmpty(this.ImagemUrl)) { return string.Empty; }

                return Path.GetExtension(this.ImagemUrl);
            }
        }
    }
}
