/*
 * Signals that no check-in/check-out with the given id exists for a company, passing the entity
 * label to the base not-found exception.
 */
using Core.Infraestrutura.Exceptions;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public class CheckInCheckOutInexistenteException : EntidadeInexistenteException
    {
        public CheckInCheckOutInexistenteException(int empresaId, int checkInCheckOutId) : base(empresaId, checkInCheckOutId, "Check-In/Check-Out")
        {
        }
    }
}
