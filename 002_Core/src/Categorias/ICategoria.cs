namespace Core.Categorias
{
    /// <summary>
    /// A category that may sit under a parent category; a null CategoriaPaiID means no parent is
    /// set.
    /// </summary>
    public interface ICategoria
    {
        int ID { get; set; }
        string Nome { get; set; }
        int? CategoriaPaiID { get; set; }
        bool Excluido { get; set; }
        int RepresentadaID { get; set; }
        int EmpresaID { get; set; }
    }
}
