/*
 * Thrown when a lookup of a representada by ID finds no row; the message includes that ID.
 */
using System;

namespace Core.Representadas
{
    public class RepresentadaInexistenteException : Exception
    {
        public RepresentadaInexistenteException(int representadaID)
            : base($"Não existe Representada com ID '{representadaID}'.")
        {
        }
    }
}
