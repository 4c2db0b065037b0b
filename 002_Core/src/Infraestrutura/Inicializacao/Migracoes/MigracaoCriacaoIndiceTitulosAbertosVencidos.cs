/*
 * Creates an index on vendas_titulovencido over cliente_id, data_vencimento and excluido, for
 * lookups by client that also narrow by due date and the excluido flag.
 */
using SQLite;
using System;
using System.Collections.Generic;
using Core.Infraestrutura.Utils;

namespace Core.Infraestrutura.Inicializacao.Migracoes
{
    public static class MigracaoCriacaoIndiceTitulosAbertosVencidos
    {
        public static void Executar(SQLiteConnection conexaoBancoDeDados)
        {
            try
            {
                // IF NOT EXISTS makes a second run a no-op. Errors are logged with the database
                // path and SQLite version instead of propagating, so the caller still marks the
                // migration as done.
                conexaoBancoDeDados.Execute(@"CREATE INDEX IF NOT EXISTS idx_titulos_abertos_vencidos ON vendas_titulovencido (cliente_id, data_vencimento, excluido)");
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(new Exception("Erro na criação do índice de Títulos Abertos/Vencidos - " + e.Message),
                    new Dictionary<string, string> {
                        { "Banco de Dados" , conexaoBancoDeDados.DatabasePath},
                        { "LibVersionNumber" , conexaoBancoDeDados.LibVersionNumber.ToString()}
                    });
            }
        }
    }
}
