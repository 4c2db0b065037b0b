/*
 * Raised when the account has no ICMS ST configuration with the given ID, which the message
 * includes.
 */
using System;

namespace Core.Impostos.ConfiguracoesICMSST
{
	public class ConfiguracaoICMSSTPorIDInexistenteException : Exception
	{
		public ConfiguracaoICMSSTPorIDInexistenteException(int ID) : base(string.Format("Configuração ICMS ST inexistente com ID '{0}'.", ID))
		{
		}
	}
}
