/*
 * Runs the daily backup over a set of database files, skipping any file whose company already has
 * a backup from today in the daily backup directory. Each file is handled on its own: its
 * exception is recorded against that file and the loop goes on, so one failing database does not
 * stop the rest. Once every file has been tried, any recorded failures are thrown together in one
 * exception whose message lists each file name with its error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Core.Infraestrutura.Database
{
    public static class GerenciadorDeBackupDiarioBD
    {
        /// <summary>
        /// With no arguments, the company databases that MobileBD reports as existing are the ones
        /// backed up.
        /// </summary>
        public static void ExecutarBackupDiario()
        {
            ExecutarBackupDiario(MobileBD.BuscarBancosExistentes().Empresas);
        }

        public static void ExecutarBackupDiario(params FileInfo[] arquivosDeBanco)
        {
            ExecutarBackupDiario(arquivosDeBanco.AsEnumerable());
        }

        public static void ExecutarBackupDiario(IEnumerable<FileInfo> arquivosDeBanco)
        {
            var bancosCujoBackupFalhou = new Dictionary<FileInfo, Exception>();
            foreach (var arquivoDoBanco in arquivosDeBanco)
                ProcessarArquivoDoBancoComSucessoOuRegistrarExcecao(arquivoDoBanco, bancosCujoBackupFalhou);

            // Empty input, or every file succeeding or being skipped, leaves the dictionary empty,
            // so the method returns without throwing.
            if (bancosCujoBackupFalhou.Any())
                throw new GerenciadorDeBackupDiarioBDException(bancosCujoBackupFalhou);
        }

        private static void ProcessarArquivoDoBancoComSucessoOuRegistrarExcecao(FileInfo arquivoDoBanco, Dictionary<FileInfo, Exception> bancosCujoBackupFalhou)
        {
            try
            {
                ProcessarArquivoDoBanco(arquivoDoBanco);
            }
            catch (Exception excecao)
            {
                bancosCujoBackupFalhou.Add(arquivoDoBanco, excecao);
            }
        }

        private static void ProcessarArquivoDoBanco(FileInfo arquivoDoBanco)
        {
            if (ExisteBackupDiarioDeHoje(arquivoDoBanco)) return;

            BackupDiarioBD.ExecutarBackupDiario(arquivoDoBanco);
        }

        private static bool ExisteBackupDiarioDeHoje(FileInfo arquivoDoBanco)
        {
            var diretorioDoBackup = CaminhosPadrao.DiretorioDoBackupDiario;
            // The check is keyed by the company id taken from the file, not by the file itself.
            var empresaId = MobileBD.ObterEmpresaIdDoBanco(arquivoDoBanco);
            return diretorioDoBackup.ExisteBackupDiarioDeHoje(empresaId);
        }
    }

    public class GerenciadorDeBackupDiarioBDException : Exception
    {
        public IReadOnlyDictionary<FileInfo, Exception> BancosCujoBackupFalhou { get;  }

        public GerenciadorDeBackupDiarioBDException(Dictionary<FileInfo, Exception> bancosCujoBackupFalhou)
        {
            BancosCujoBackupFalhou = bancosCujoBackupFalhou;
        }

        /// <summary>
        /// Built on each read from the stored failures rather than passed to the base constructor.
        /// </summary>
        public override string Message => ObterMensagem();

        private string ObterMensagem()
        {
            var builder = new StringBuilder("O backup falhou para um ou mais bancos.");
            builder.AppendLine();

            foreach (var bancoCujoBackupFalhou in BancosCujoBackupFalhou)
                builder.AppendLine($"{bancoCujoBackupFalhou.Key.Name}: {bancoCujoBackupFalhou.Value.Message}");

            return builder.ToString();
        }
    }
}
