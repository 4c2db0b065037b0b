/*
 * Where agenda content is shown: the agenda screen or a client's detail view.
 */
namespace Core.Agenda.UI
{
    public enum ContextoDeExibicaoDaAgenda
    {
        Agenda,
        DetalheCliente
    }
}
