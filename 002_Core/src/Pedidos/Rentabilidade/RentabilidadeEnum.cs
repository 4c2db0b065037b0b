namespace Core.Pedidos.Rentabilidade
{
    /// <summary>
    /// Levels from best to worst; Indefinida means not computed.
    /// </summary>
    public enum RentabilidadeEnum
    {
        Otimo,
        Bom,
        Regular,
        Ruim,
        Indefinida,
    }
}
