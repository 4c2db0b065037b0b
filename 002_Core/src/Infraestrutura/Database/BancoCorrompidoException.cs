/*
 * Exception whose message lists the corrupted databases, given as one preformatted string of
 * names.
 */
using System;

namespace Core.Infraestrutura.Database
{
    public class BancoCorrompidoException : Exception
    {
        public BancoCorrompidoException(string nomeDosBancosCorrompidos) : base($"Os seguintes bancos estão corrompidos: {nomeDosBancosCorrompidos}") { }
    }
}
