/*
 * Visit state; zero is the default, so an unset value reads as scheduled.
 */
namespace Core.Clientes.Atendimentos
{
    public enum SituacaoDaVisita
    {
        VisitaProgramada = 0,

        VisitaIniciada = 1,

        VisitaRealizada = 2
    }
}
