/*
 * An in-memory ICategoriaCliente with the same fields as CategoriaCliente, but with no table,
 * column or JSON mapping.
 */
namespace Core.Categorias
{
    public class CategoriaClienteStruct: ICategoriaCliente
    {
        public int ID { get; set; }
        public int CategoriaID { get; set; }
        public int RepresentadaID { get; set; }
        public int ClienteID { get; set; }
        public int EmpresaID { get; set; }
        public bool Excluido { get; set; }        
    }
}
