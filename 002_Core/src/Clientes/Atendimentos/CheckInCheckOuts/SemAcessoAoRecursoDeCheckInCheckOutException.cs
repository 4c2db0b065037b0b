/*
 * Exception with a fixed message for when the Check-In/Check-Out feature is blocked.
 */
namespace Core.Clientes.Atendimentos.CheckInCheckOuts;

public class SemAcessoAoRecursoDeCheckInCheckOutException : System.Exception
{
    public SemAcessoAoRecursoDeCheckInCheckOutException() : base("Acesso ao recurso de Check-In/Check-Out está bloqueado.")
    {
    }
}
