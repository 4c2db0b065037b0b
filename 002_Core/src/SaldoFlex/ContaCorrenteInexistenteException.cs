/*
 * Exception raised when a collaborator has no flex account, with the collaborator id in its
 * message.
 */
using System;
using Core.Colaboradores;
using Core.Infraestrutura;

namespace Core.SaldoFlex
{
    public class ContaCorrenteInexistenteException : Exception
    {
        public ContaCorrenteInexistenteException(int colaboradorID) : base($"Não existe conta corrente de saldo flex para este colaborador: '{colaboradorID}'.")
        {
        }
    }
}
