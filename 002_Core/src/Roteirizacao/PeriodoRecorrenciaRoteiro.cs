/*
 * Route recurrence periods, explicitly numbered from 1, so the default value 0 matches no member.
 */
namespace Core.Roteirizacao
{
    public enum PeriodoRecorrenciaRoteiro
    {
        Nunca = 1,
        Diario = 2,
        Semanalmente = 3,
        Mensalmente = 4,
        Semestralmente = 5,
        Anualmente = 6
    }
}
