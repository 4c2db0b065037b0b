namespace Core.Categorias
{
    /// <summary>
    /// Scope of a category filter: no category, all, all the user can access, or a chosen list.
    /// </summary>
    public enum FiltroCategoria
    {
        SemCategoria,

        Todas,

        TodasComAcesso,

        CategoriasSelecionadas,
    }
}
