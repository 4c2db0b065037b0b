/*
 * Adds a query helper to SQLiteConnection that binds named parameters from a dictionary and maps
 * each result row onto T.
 */
using System.Collections.Generic;
using SQLite;

namespace Core.Infraestrutura.Database
{
    public static class SQLiteConnectionExtensions
    {
        public static List<T> Pesquisar<T>(
        this SQLiteConnection @this, string query, Dictionary<string, object> args) where T : new()
        {
            var comando = @this.CriarComando(query, args);
            return comando.ExecuteQuery<T>();
        }

        private static SQLiteCommand CriarComando(
            this SQLiteConnection @this, string query, Dictionary<string, object> args)
        {
            var comando = @this.CreateCommand(query);

            // Each key is bound by name, so keys must match the placeholders in the query,
            // including their prefix, such as "@id".
            foreach (var arg in args)
            {
                comando.Bind(arg.Key, arg.Value);
            }

            return comando;
        }
    }
}
