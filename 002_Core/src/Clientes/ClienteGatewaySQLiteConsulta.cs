/*
 * Builds the search filter that is appended to a client query. Each whitespace-separated word of
 * the search text must match at least one of the searchable company-name, trade-name, cnpj or city
 * columns. When the text yields three or more numbers, those numbers may match the cnpj instead.
 * SQL text and positional arguments go into the caller's StringBuilder and list together, so every
 * '?' placeholder must stay in step with the argument added for it. The caller's SQL must already
 * accept a trailing " AND (...)" condition.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Core.Infraestrutura.Utils;

namespace Core.Clientes
{
    internal static class ClienteGatewaySQLiteConsulta
    {
        internal static void AdicionarPalavrasPesquisadasAConsulta(
            string pesquisa,
            StringBuilder sql,
            List<object> argumentos)
        {
            // A null, empty or whitespace-only search leaves both the SQL and the argument list
            // untouched.
            if (string.IsNullOrWhiteSpace(pesquisa))
            {
                return;
            }

            // The resulting shape is " AND ((word1 ... AND word2 ...) OR (cnpj LIKE ? OR cnpj LIKE
            // ?))", where the OR part is present only when enough numbers were found.
            sql.Append(" AND (");
            sql.Append("(");
            AdicionarPesquisaLiteral(pesquisa, sql, argumentos);
            sql.Append(")");
            AdicionarPesquisaOpcionalDeCpfCnpj(pesquisa, sql, argumentos);
            sql.Append(")");
        }

        private static void AdicionarPesquisaLiteral(
            string pesquisa,
            StringBuilder sql,
            List<object> argumentos)
        {
            var like = false;
            // An empty separator array makes Split break on any whitespace character.
            var split = pesquisa.Split(Array.Empty<char>());
            // The first word gets no leading AND and every later word is joined with AND, so all
            // words must match. For "ana sp" the SQL is "(...ana...) AND (...sp...)".
            foreach (var palavra in split)
            {
                sql.Append(GerarLikePesquisa(argumentos, palavra, like));
                like = true;
            }
        }

        private static void AdicionarPesquisaOpcionalDeCpfCnpj(
            string pesquisa,
            StringBuilder sql,
            List<object> argumentos)
        {
            var numeros = ObterNumerosParaPesquisar(pesquisa);
            if (TemNumerosParaPesquisar(numeros) == false)
            {
                return;
            }
            sql.Append(GerarLikePesquisaOpcionalDeCnpjCpf(argumentos, numeros));
        }

        /// <summary>
        /// Adds exactly ten arguments in the same order as the ten placeholders returned. For "ana"
        /// that is "ana%", "% ana%" and "%.ana%" for each name column, then "ana%" and "% ana%" for
        /// both cnpj and city.
        /// </summary>
        private static string GerarLikePesquisa(
            List<object> argumentos,
            string palavra,
            bool adicionarOperadorAnd = true)
        {
            var andConditionLogicalOperator = adicionarOperadorAnd ? "AND" : string.Empty;

            argumentos.Add(palavra + "%");          // com inicio
            argumentos.Add("% " + palavra + "%");   // no meio
            argumentos.Add("%." + palavra + "%");   // no meio de sequencia separada com pontos

            argumentos.Add(palavra + "%");          // com inicio
            argumentos.Add("% " + palavra + "%");   // no meio
            argumentos.Add("%." + palavra + "%");   // no meio de sequencia separada com pontos

            argumentos.Add(palavra + "%");          // com inicio
            argumentos.Add("% " + palavra + "%");   // no meio

            argumentos.Add(palavra + "%");          // com inicio
            argumentos.Add("% " + palavra + "%");   // no meio

            return $@"
                {andConditionLogicalOperator} (c.razao_social_pesquisavel LIKE ?
                     OR c.razao_social_pesquisavel LIKE ?
                     OR c.razao_social_pesquisavel LIKE ?
                     OR c.nome_fantasia_pesquisavel LIKE ?
                     OR c.nome_fantasia_pesquisavel LIKE ?
                     OR c.nome_fantasia_pesquisavel LIKE ?
                     OR c.cnpj LIKE ?
                     OR c.cnpj LIKE ?
                     OR c.cidade_pesquisavel LIKE ?
                     OR c.cidade_pesquisavel LIKE ?) ";
        }
        /// <summary>
        /// Adds the two arguments for the two cnpj placeholders, in the same order. The clause is
        /// ORed with the word conditions, so a cnpj match alone is enough.
        /// </summary>
        private static string GerarLikePesquisaOpcionalDeCnpjCpf(
            List<object> argumentos,
            string palavra)
        {
            argumentos.Add(palavra + "%");          // com inicio
            argumentos.Add("% " + palavra + "%");   // no meio

            return $@"
                OR (c.cnpj LIKE ?
                     OR c.cnpj LIKE ?)";
        }

        private static string ObterNumerosParaPesquisar(string palavra)
        {
            var numeros = Formatacao.ObterNumeros(palavra);
            // Fewer than three numbers returns an empty string, and no cnpj clause is added. For
            // example, a result of "12" has length 2, so it is dropped.
            var quantidadeMinimaDeNumeros = 3;
            if (numeros.Length >= quantidadeMinimaDeNumeros)
            {
                return numeros;
            }
            return string.Empty;
        }

        /// <summary>
        /// An empty string is the marker that ObterNumerosParaPesquisar uses for too few numbers.
        /// </summary>
        private static bool TemNumerosParaPesquisar(string numeros)
        {
            return numeros != string.Empty;
        }
    }
}
