/*
 * Exception type for business-rule violations, with the standard constructors; the protected one
 * rebuilds an instance from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Core.Infraestrutura
{
    public class RegraDeNegocioException : Exception
    {
        public RegraDeNegocioException()
        {
        }

        protected RegraDeNegocioException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public RegraDeNegocioException(string message) : base(message)
        {
        }

        public RegraDeNegocioException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
