/*
 * Manages the backup-diario folder under the application folder, which holds one subfolder per
 * company, named by its numeric id, with zip backups inside. The constructor requires the
 * application folder to exist and creates backup-diario if it is missing.
 * ObterDiretorioDeBackupDiario likewise creates a company subfolder on first use, so the
 * per-company queries always find a folder. Only subfolders whose names parse as integers count as
 * company folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core.Infraestrutura.Database
{
    public class DiretorioDoBackupDiario
    {
        public const string NomeDoDiretorioDeBackupDiario = "backup-diario";
        private DirectoryInfo DiretorioDeBackupDiario { get; }
        /// <summary>
        /// Replaceable clock, so the check for today's backup can be driven by a fixed date; it
        /// must return a date with no time part, since it is compared with CreationTime.Date.
        /// </summary>
        public Func<DateTime> ObterDataDeHoje { get; set; } = () => DateTime.Today;
        
        public DiretorioDoBackupDiario(DirectoryInfo diretorioDaAplicacao)
        {
            if(!diretorioDaAplicacao.Exists)
                throw new DirectoryNotFoundException(diretorioDaAplicacao.FullName);
                
            DiretorioDeBackupDiario = new DirectoryInfo(Path.Combine(diretorioDaAplicacao.FullName, NomeDoDiretorioDeBackupDiario));
            if (!DiretorioDeBackupDiario.Exists)
                DiretorioDeBackupDiario.Create();
        }

        public bool ExisteBackupDiarioDeHoje(int empresaId)
        {
            // A backup counts as today's by the creation date of its file, not by its name or
            // modification time.
            return ObterArquivosDeBackup(empresaId).Any(file => file.CreationTime.Date == ObterDataDeHoje());
        }

        public int ContarBackups(int empresaId)
        {
            return ObterArquivosDeBackup(empresaId).Count();
        }

        public IEnumerable<FileInfo> ObterTodosOsArquivosDeBackup()
        {
            return ObterDiretoriosDeBackupDiario().SelectMany(ObterArquivosDeBackup);
        }
        
        public IEnumerable<FileInfo> ObterArquivosDeBackup(int empresaId)
        {
            return ObterArquivosDeBackup(
                ObterDiretorioDeBackupDiario(empresaId));
        }

        public IEnumerable<FileInfo> ObterArquivosDeBackup(DirectoryInfo diretorioDeBackupDiarioDaEmpresa)
            => diretorioDeBackupDiarioDaEmpresa.EnumerateFiles("*.zip");

        public IEnumerable<DirectoryInfo> ObterDiretoriosDeBackupDiario()
        {
            return DiretorioDeBackupDiario.EnumerateDirectories()
                .Where(EhDiretorioDeBackupDiario);
        }

        public DirectoryInfo ObterDiretorioDeBackupDiario(int empresaId)
        {
            DirectoryInfo empresaPath = new DirectoryInfo(Path.Combine(DiretorioDeBackupDiario.FullName, empresaId.ToString()));

            if (!empresaPath.Exists)
                empresaPath.Create();

            return empresaPath;
        }

        private bool EhDiretorioDeBackupDiario(DirectoryInfo diretorio)
        {
            // Any name int.TryParse accepts qualifies, e.g. "12" or "-3", while a name such as
            // "12a" is skipped.
            return int.TryParse(diretorio.Name, out _);
        }

        public int ObterEmpresaId(FileInfo arquivoDoBackup)
        {
            if (arquivoDoBackup.Directory == null)
                throw new DirectoryNotFoundException($"O arquivo de backup diário {arquivoDoBackup.Name} não possui diretorio pai.");

            if (!EhDiretorioDeBackupDiario(arquivoDoBackup.Directory))
                throw new ArgumentException($"O diretório {arquivoDoBackup.Directory.Name} não pertence a nenhuma empresa.",
                    nameof(arquivoDoBackup));

            // Cannot fail here, since the check above already parsed the same name.
            return Convert.ToInt32(arquivoDoBackup.Directory.Name);
        }
    }
}
