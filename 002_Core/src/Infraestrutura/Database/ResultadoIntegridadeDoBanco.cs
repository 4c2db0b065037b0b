/*
 * Collects the outcome of a database integrity check: a flag plus the full paths of the corrupted
 * files.
 */
using System.Collections.Generic;
using System.IO;

namespace Core.Infraestrutura.Database
{
    public class ResultadoIntegridadeDoBanco
    {
        public bool TemBancoCorrompido { set; get; }
        public List<string> BancosCorrompidos { set; get; }

        public ResultadoIntegridadeDoBanco()
        {
            BancosCorrompidos = new List<string>();
        }

        /// <summary>
        /// Keeps only the file names, so two paths become "a.db3, b.db3". An empty list gives an
        /// empty string.
        /// </summary>
        public string ObterNomeDosBancosCorrompidos()
        {
            var nomes = new List<string>();
            foreach (var bancoCorrompido in BancosCorrompidos) {
                nomes.Add(Path.GetFileName(bancoCorrompido));
            }

            return string.Join(", ", nomes);
        }
    }
}
