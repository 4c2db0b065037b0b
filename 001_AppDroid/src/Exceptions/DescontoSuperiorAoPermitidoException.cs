/*
 * Exception with a fixed Portuguese message, raised when a discount exceeds the allowed limit.
 */
using System;

namespace App.Droid.Exceptions
{
    public class DescontoSuperiorAoPermitidoException : Exception
    {
        public DescontoSuperiorAoPermitidoException() : base("Limite de desconto atingido.")
        {

        }
    }
}
