/*
 * Raised when no non-deleted ICMS ST configuration matches the requested criteria.
 */
using System;

namespace Core.Impostos.ConfiguracoesICMSST
{
	public class ConfiguracaoICMSSTInexistenteException : Exception
	{
		public ConfiguracaoICMSSTInexistenteException() : base(string.Format("Configuração ICMS ST inexistente."))
		{
		}
	}
}
