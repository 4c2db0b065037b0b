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
        /// <summary>
        /// Bands the app draws with their own icons (red then blue arrows); no rule here assigns them.
        /// </summary>
        PosNegativa,
        PosPositiva,
    }
}
