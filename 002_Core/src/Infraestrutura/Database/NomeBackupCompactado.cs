/*
 * Builds a backup file name from the database name, a user id and a timestamp, keeping the
 * original extension. For example, "12.db3" with user 5 gives "12_5_<timestamp>.db3". Make fills
 * in the session's ColaboradorId and the current time.
 */
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using System;
using System.IO;

namespace Core.Infraestrutura.Database
{
    public class NomeBackupCompactado
    {
        public string Nome { get; }

        public NomeBackupCompactado(string nomeDoBanco, int idDoUsuarioLogado, DateTimeOffset timestamp)
        {
            Nome = $"{ObterNome(nomeDoBanco)}_{idDoUsuarioLogado}_{ObterTimestamp(timestamp)}{ObterExtensao(nomeDoBanco)}";
        }

        private string ObterTimestamp(DateTimeOffset timestamp)
        {
            // Parts are not zero-padded, so minute 9 appears as "9" and not "09".
            return $"{timestamp.Year}_{timestamp.Month}_{timestamp.Day}_{timestamp.Hour}_{timestamp.Minute}_{timestamp.Second}";
        }

        private string ObterNome(string nomeDoBanco)
        {
            return Path.GetFileNameWithoutExtension(nomeDoBanco);
        }

        private string ObterExtensao(string nomeDoBanco)
        {
            if (!Path.HasExtension(nomeDoBanco))
            {
                return string.Empty;
            }

            return Path.GetExtension(nomeDoBanco);
        }

        public static NomeBackupCompactado Make(string nomeDoBanco)
        {
            return new NomeBackupCompactado(nomeDoBanco, Sessao.sessao.ColaboradorId, DateTimeOffset.Now);
        }
    }
}
