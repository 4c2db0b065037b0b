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
        Personalizado,

        // Added after the original members so their stored int values stay the same.
        Atrasados,
        Hoje,
        Todos
    }
}
