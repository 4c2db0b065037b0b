/*
 * Makes a daily backup of one database. BackupBD builds the zip next to the database, and the zip
 * is copied into the daily backup folder of the company whose id MobileBD reads from that
 * database. The zip next to the database is then deleted, whether or not the copy succeeded.
 */
using System;
using System.IO;

namespace Core.Infraestrutura.Database
{
    public static class BackupDiarioBD
    {
        /// <summary>
        /// Irá fazer um backup da base informada e transferir o backup para o
        /// diretório de backup diário da empresa do banco
        /// </summary>
        /// <param name="arquivoDoBanco">Arquivo do banco para fazer o backup</param>
        public static void ExecutarBackupDiario(FileInfo arquivoDoBanco)
        {
            // Stays null until the zip exists, so the finally block deletes only a zip this call
            // created; if zipping fails there is nothing to delete and the exception propagates.
            Action fazerLimpeza = null;
            try
            {
                string arquivoDeBackupCompactado = PrepararArquivosDoBackupECompactar(arquivoDoBanco);

                fazerLimpeza = () => File.Delete(arquivoDeBackupCompactado);

                var diretorioDeBackupDiarioDaEmpresa = ObterDiretorioDeBackupDiarioDaEmpresa(arquivoDoBanco);
                TransferirBackupParaODiretorioDeBackupDiarioDaEmpresa(arquivoDeBackupCompactado, diretorioDeBackupDiarioDaEmpresa);
            }
            finally
            {
                fazerLimpeza?.Invoke(); // Apagar o arquivo de backup
            }
        }      
        
        private static void TransferirBackupParaODiretorioDeBackupDiarioDaEmpresa(string arquivoDeBackupCompactado, DirectoryInfo diretorioDeBackupDiarioDaEmpresa)
        {
            // Overwrites any file of the same name already in the company folder, so a repeated
            // run that produces the same name replaces the earlier copy.
            File.Copy(arquivoDeBackupCompactado, Path.Combine(diretorioDeBackupDiarioDaEmpresa.FullName, Path.GetFileName(arquivoDeBackupCompactado)), true);
        }

        private static string PrepararArquivosDoBackupECompactar(FileInfo arquivoDoBanco)
        {
            string nomeDoBackupCompactado = NomeBackupCompactado.Make(arquivoDoBanco.Name).Nome;
            BackupBD backupBd = new BackupBD(arquivoDoBanco.FullName, nomeDoBackupCompactado);
            return backupBd.PrepararArquivosDoBackupECompactar();
        }

        private static DirectoryInfo ObterDiretorioDeBackupDiarioDaEmpresa(FileInfo arquivoDoBanco)
        {
            int empresaId = MobileBD.ObterEmpresaIdDoBanco(arquivoDoBanco);
            return CaminhosPadrao.DiretorioDoBackupDiario.ObterDiretorioDeBackupDiario(empresaId);
        }
    }
}
