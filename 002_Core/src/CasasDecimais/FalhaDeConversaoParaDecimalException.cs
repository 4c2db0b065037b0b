/*
 * Signals that a text could not be read as a decimal, quoting the text.
 */
using System;

namespace Core.CasasDecimais
{
    public class FalhaDeConversaoParaDecimalException : Exception
    {
        public FalhaDeConversaoParaDecimalException( string valor) : base($"Não foi possível converter {valor} para decimal")
        {}
    }
}
