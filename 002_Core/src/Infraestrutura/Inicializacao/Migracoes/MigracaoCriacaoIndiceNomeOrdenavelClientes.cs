/*
 * Creates a composite index on vendas_cliente over nome_ordenavel and then id, so queries that
 * filter or sort by nome_ordenavel, with id as the tie-break, can use it.
 */
using SQLite;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;

namespace Core.Infraestrutura.Inicializacao.Migracoes
{
    public static class MigracaoCriacaoIndiceNomeOrdenavelClientes
    {
        public static void Executar(SQLiteConnection conexaoBancoDeDados)
        {
            try
            {
                // IF NOT EXISTS makes a rerun harmless. Failures are logged with the database path
                // and the SQLite library version and are not rethrown.
                conexaoBancoDeDados.Execute(@"CREATE INDEX IF NOT EXISTS vendas_cliente_nome_ordenavel_id ON vendas_cliente (nome_ordenavel, id)");
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(new Exception("Erro na criação do índice de NomeOrdenavel/Id do Cliente - " + e.Message),
                new Dictionary<string, string> {
                        { "Banco de Dados"      , conexaoBancoDeDados.DatabasePath},
                        { "LibVersionNumber"    , conexaoBancoDeDados.LibVersionNumber.ToString()}
                });
            }
        }
    }
}
