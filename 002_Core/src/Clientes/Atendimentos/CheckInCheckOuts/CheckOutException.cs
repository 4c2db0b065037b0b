/*
 * Builds check-out failures with fixed Portuguese messages for three cases: a missing check-in, a
 * record that is itself a check-out, and a check-in that already has a check-out. The constructor
 * is private, so the static factories are the only way to create one; two of them are typed as
 * Exception.
 */
using System;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public class CheckOutException : Exception
    {
        private CheckOutException(string message) : base(message)
        { }

        public static CheckOutException MakeCheckInNaoExiste(int checkInId)
        {
            return new CheckOutException($"Não foi encontrado o Check-In ({checkInId}) associado.");
        }

        public static Exception MakeCheckInEhUmCheckOut(int checkInId)
        {
            return new CheckOutException($"Não foi possível criar um Check-Out pois o Check-In recebido ({checkInId}) é um Check-Out.");
        }

        public static Exception MakeCheckInJaPossuiCheckOut(int checkInId)
        {
            return new CheckOutException($"Não foi possível criar um Check-Out pois o Check-In ({checkInId}) já possui um Check-Out associado.");
        }
    }
}
