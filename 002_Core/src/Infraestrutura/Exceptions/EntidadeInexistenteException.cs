/*
 * Exception for an entity missing from a company; for company 3 and atendimento 7 the factory
 * yields "Não existe a entidade Atendimento com ID 7 para a empresa 3."
 */
using System;

namespace Core.Infraestrutura.Exceptions
{
    public class EntidadeInexistenteException : Exception
    {
        public EntidadeInexistenteException() { }

        public EntidadeInexistenteException(string message) : base(message) { }

        internal EntidadeInexistenteException(int empresaId, int id, string entidade)
            : base(string.Format("Não existe a entidade {0} com ID {1} para a empresa {2}.", entidade, id, empresaId)) { }

        public static EntidadeInexistenteException MakeAtendimentoInexistente(int empresaId, int atendimentoId)
            => new EntidadeInexistenteException(empresaId, atendimentoId, "Atendimento");
    }
}
