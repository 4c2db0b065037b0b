namespace Core.Agenda
{
    /// <summary>
    /// Selects the date range used to filter agenda listings; Personalizado means the range is
    /// chosen by the user.
    /// </summary>
    public enum PeriodoDoFiltroDaAgenda
    {
        EsteMes,
        UltimoMes,
        Personalizado
    }
}
