/*
 * Thrown for a client ID that has no record, with the ID embedded in the message.
 */
using System;

namespace Core.Clientes
{
    public class ClienteInexistenteException : Exception
    {
        public ClienteInexistenteException(int clienteID) : base(
            string.Format("Não existe Cliente com ID '{0}'.", clienteID))
        {
        }
    }
}
