/*
 * Exception for a deleted entity; from outside, the formatted message is reachable only through
 * MakeAtendimentoExcluido, e.g. company 3, atendimento 7.
 */
using System;

namespace Core.Infraestrutura.Exceptions
{
    public class EntidadeExcluidaException : Exception
    {
        public EntidadeExcluidaException() { }

        private EntidadeExcluidaException(int empresaId, int id, string entidade)
            : base(string.Format("A entidade {0} com ID {1} da empresa {2} foi excluída.", entidade, id, empresaId)) { }

        public static EntidadeExcluidaException MakeAtendimentoExcluido(int empresaId, int atendimentoId) 
            => new EntidadeExcluidaException(empresaId, atendimentoId, "Atendimento");
   }
}
