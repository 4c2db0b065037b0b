namespace Core.Categorias
{
    /// <summary>
    /// Links one category to one client under a representada and empresa, with an Excluido flag.
    /// </summary>
    public interface ICategoriaCliente
    {
        int ID { get; set; }
        int CategoriaID { get; set; }
        int RepresentadaID { get; set; }
        int ClienteID { get; set; }
        int EmpresaID { get; set; }
        bool Excluido { get; set; }
    }
}
