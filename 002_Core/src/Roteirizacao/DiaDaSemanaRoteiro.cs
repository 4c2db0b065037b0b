/*
 * Weekday enum starting at Sunday, so Dom is 0 and Sab is 6.
 */
namespace Core.Roteirizacao
{
    public enum DiaDaSemanaRoteiro
    {
        Dom,
        Seg,
        Ter,
        Qua,
        Qui,
        Sex,
        Sab,
    }
}
