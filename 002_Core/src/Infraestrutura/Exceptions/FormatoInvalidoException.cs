/*
 * FormatException subtype with this module's own name, so code catching FormatException also
 * catches it.
 */
using System;

namespace Core.Infraestrutura.Exceptions
{
    public class FormatoInvalidoException : FormatException
    {
        public FormatoInvalidoException(string message) : base(message)
        {
        }

        public FormatoInvalidoException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
