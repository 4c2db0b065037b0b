/*
 * Builds a configuration key, either taken as given or formed by joining a prefix with a company
 * id, and optionally a collaborator id, using underscores.
 */
using System;

namespace Core.Configuracoes
{
    public sealed class ChaveDaConfiguracao
    {
        public ChaveDaConfiguracao(string chave)
        {
            Valor = chave;
        }

        public ChaveDaConfiguracao(string prefixoDaChave, int empresaId)
        {
            Valor = string.Format("{0}_{1}", prefixoDaChave, empresaId);
        }

        public ChaveDaConfiguracao(string prefixoDaChave, int empresaId, int colaboradorId)
        {
            // For example, prefix "ABC", company 5 and collaborator 9 give "ABC_5_9".
            Valor = string.Format("{0}_{1}_{2}", prefixoDaChave, empresaId, colaboradorId);
        }

        public String Valor { get; }
    }
}
