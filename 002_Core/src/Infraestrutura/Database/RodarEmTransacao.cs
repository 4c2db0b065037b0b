/*
 * Runs a delegate inside a SQLite transaction on the current MobileBD connection. It holds
 * MobileBD.locker throughout, so other locked MobileBD operations wait until the transaction ends.
 */
using System;

namespace Core.Infraestrutura.Database
{
    public static class RodarEmTransacao
    {
        public static void Executar(Action acao)
        {
            lock (MobileBD.locker)
            {
                var conexao = ObterConexao();
                conexao.RunInTransaction(acao);
            }
        }

        /// <summary>
        /// The result is passed out through the captured variable. The wrapped action itself has no
        /// return value.
        /// </summary>
        public static T Executar<T>(Func<T> funcao)
        {
            T resultado = default(T);
            Executar(() => { resultado = funcao(); });
            return resultado;
        }

        private static SQLite.SQLiteConnection ObterConexao()
        {
            return MobileBD.bd.database;
        }
    }
}
