namespace Core.Pedidos
{
    public partial class ItemPedido
    {
        /// <summary>
        /// Grade V3 items carry the id of their grade group (set when the product uses grade V3,
        /// see CatalogoProdutosController); Helper converts exactly these items as grade groups.
        /// </summary>
        public bool UsaGradeV3()
        {
            return !string.IsNullOrWhiteSpace(GrupoGrades);
        }
    }
}
