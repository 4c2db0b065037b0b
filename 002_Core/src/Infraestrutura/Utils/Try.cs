/*
 * Runs an action and swallows any exception it throws, reporting it through
 * DevLogGateway.LogarErro instead of letting it propagate.
 */
using System;

namespace Core.Infraestrutura.Utils
{
    public static class Try
    {
        /// <summary>
        /// This wrapper makes each logged entry carry chave as its message, with the original
        /// exception as InnerException.
        /// </summary>
        private class TryCatchException : Exception
        {
            public TryCatchException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }

        public static void TryOrIgnore(Action action, string chave = null)
        {
            try
            {
                action();
            }
            catch(Exception e)
            {
                // chave may be null, in which case Exception supplies its default message. The
                // caller never sees the exception.
                DevLogGateway.LogarErro(new TryCatchException(chave, e));
            }
        }
    }
}
