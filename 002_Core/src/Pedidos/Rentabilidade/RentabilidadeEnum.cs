namespace Core.Pedidos.Rentabilidade
{
    /// <summary>
    /// Levels from best to worst; Indefinida means not computed, NaoExibir means not shown.
    /// </summary>
    public enum RentabilidadeEnum
    {
        Otimo,
        Bom,
        Regular,
        Ruim,
        Indefinida,
        NaoExibir,
    }
}
