using System;
using SQLite;
using Core.Infraestrutura.Utils;

namespace Core.Infraestrutura.Inicializacao.Migracoes
{
    public static class MigracaoForcarSincronizacaoTodosClientes
    {
        /// <summary>
        /// Sets the same fixed date on every row and has no WHERE clause. Errors are not caught
        /// here, so the caller logs them and leaves the flag unset.
        /// </summary>
        public static void Executar(SQLiteConnection conexaoBancoDeDados)
        {
            // Considerando clientes excluídos também, todo cliente será incluído no próximo envio para a API.
            conexaoBancoDeDados.Execute(@"UPDATE vendas_cliente
                                    SET ultima_alteracao = ?",
                new DateTime(2000, 1, 1));
        }
    }
}
