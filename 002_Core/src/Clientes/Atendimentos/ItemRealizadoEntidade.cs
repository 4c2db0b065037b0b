/*
 * Which entity a completed item comes from: atendimento (1) or event (2).
 */
namespace Core.Clientes.Atendimentos
{
    public enum ItemRealizadoEntidade
    {
        Atendimento = 1,

        Evento = 2
    }
}
