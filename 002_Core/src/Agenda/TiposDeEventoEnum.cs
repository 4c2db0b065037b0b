/*
 * Kinds of agenda event, numbered from 1, so a default zero matches no named kind.
 */
namespace Core.Agenda
{
    public enum TiposDeEventoEnum
    {
        Visita = 1,
        Ligacao = 2,
        Outros = 3,
        Email = 4,
        Whatsapp = 5,
        Skype = 6,
        TarefaWeb = 7
    }
}
