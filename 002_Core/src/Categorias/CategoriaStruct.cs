/*
 * An in-memory ICategoria that holds the same fields as Categoria, with no table or JSON mapping.
 */
namespace Core.Categorias
{
    public class CategoriaStruct : ICategoria
    {
        public CategoriaStruct()
        {

        }

        /// <summary>
        /// Copies each argument into its property unchanged. Pass null for categoriaPaiID to make a
        /// root category.
        /// </summary>
        public CategoriaStruct(int id, string nome, int? categoriaPaiID, bool excluido, int representadaID, int empresaID)
        {
            this.ID = id;
            this.Nome = nome;
            this.CategoriaPaiID = categoriaPaiID;
            Excluido = excluido;
            RepresentadaID = representadaID;
            EmpresaID = empresaID;
        }

        public int ID { get; set; }
        public string Nome { get; set; }
        public int? CategoriaPaiID { get; set; }
        public bool Excluido { get; set; }
        public int RepresentadaID { get; set; }
        public int EmpresaID { get; set; }
    }
}
