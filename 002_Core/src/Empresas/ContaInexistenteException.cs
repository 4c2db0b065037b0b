/*
 * Exception whose message carries the account ID that a lookup did not find.
 */
using System;

namespace Core.Empresas
{
	public class ContaInexistenteException : Exception
	{
		#region Constructors

		public ContaInexistenteException(int contaID) : base($"Não existe Conta com ID '{contaID}'.")
		{
		}

		#endregion
	}
}
