/*
 * Exception for a client ID whose record was deleted; the message includes the ID.
 */
using System;

namespace Core.Clientes
{
    public class ClienteExcluidoException : Exception
    {
        public ClienteExcluidoException(int clienteID) 
            : base($"Cliente com ID '{clienteID}' foi excluído.")
        {
            
        }
    }
}
