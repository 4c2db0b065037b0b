/*
 * Exception for a model's sync failure. It has the usual constructors and a factory that builds a
 * fixed message with the model name.
 */
namespace Core.Sincronizacao
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ModelSincronizacaoException : Exception
    {
        private const string FalhaAoSincronizarModel = "Falha ao sincronizar model";

        public ModelSincronizacaoException()
        {
        }

        public ModelSincronizacaoException(string message)
            : base(message)
        {
        }

        public ModelSincronizacaoException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Supports deserializing the exception, as required by the [Serializable] attribute.
        /// </summary>
        protected ModelSincronizacaoException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public static ModelSincronizacaoException CreateFalhaAoSincronizarModel(string nomeDoModel, Exception innerException)
        {
            // For example, nomeDoModel "Cliente" gives the message "Falha ao sincronizar model
            // Cliente", with the cause kept as InnerException.
            return new ModelSincronizacaoException($"{FalhaAoSincronizarModel} {nomeDoModel}", innerException);
        }
    }
}
