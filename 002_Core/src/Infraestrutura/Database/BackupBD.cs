/*
 * Zips the files of one database into an archive next to it. PrepararArquivosDoBackupECompactar
 * runs the steps in order. It recreates a staging folder, named after the database without its
 * extension, in the database's folder, and copies into it each file whose name starts with the
 * database file name, plus MulticontasBD.db3 from the same folder. It then zips the folder,
 * deletes it and returns the archive path.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Core.Infraestrutura.Database
{
    public class BackupBD
    {
        private string _arquivoBanco;
        private string _nomeBackupCompactadoSemExtensao;

        public BackupBD(string arquivoBanco, string nomeBackupCompactadoSemExtensao)
        {
            _arquivoBanco = arquivoBanco;
            _nomeBackupCompactadoSemExtensao = nomeBackupCompactadoSemExtensao;
        }

        /// <summary>
        /// For /dados/emp1.db3 and the name bkp, the staging folder is /dados/emp1 and the returned
        /// path is /dados/bkp.zip.
        /// </summary>
        public string PrepararArquivosDoBackupECompactar()
        {
            string diretorioParaBackup = CriarDiretorioDosArquivosParaBackup();
            InsereArquivosDoBancoNoDiretorioParaBackup(diretorioParaBackup);
            CriarBackupCompactado(diretorioParaBackup);
            ApagarDiretorioSeExistir(diretorioParaBackup);
            return ObterArquivoBackup();
        }

        private string CriarDiretorioDosArquivosParaBackup()
        {
            string caminhoCompleto = Path.Combine(ObterDiretorioDaBase(), ObterNomeDaBaseSemExtensao());

            // A folder left from an earlier run is removed so its files don't end up in the zip,
            // and so File.Copy, called without overwrite, doesn't throw on them.
            ApagarDiretorioSeExistir(caminhoCompleto);

            Directory.CreateDirectory(caminhoCompleto);

            return caminhoCompleto;
        }

        private string ObterDiretorioDaBase()
        {
            return Path.GetDirectoryName(_arquivoBanco);
        }

        private string ObterNomeDaBaseSemExtensao()
        {
            return Path.GetFileNameWithoutExtension(_arquivoBanco);
        }

        private void InsereArquivosDoBancoNoDiretorioParaBackup(string diretorioParaBackup)
        {
            // The pattern uses the full file name with its extension, so it matches the database
            // itself and any file whose name extends that name.
            var caminhosDosArquivos = new List<string>(Directory.EnumerateFiles(ObterDiretorioDaBase(), $"{ObterNomeDaBase()}*"));
            caminhosDosArquivos.Add(Path.Combine(ObterDiretorioDaBase(), "MulticontasBD.db3"));

            foreach (string f in caminhosDosArquivos)
            {
                File.Copy(f, Path.Combine(diretorioParaBackup, Path.GetFileName(f))); //Copies the file
            }
        }

        private string ObterNomeDaBase()
        {
            return Path.GetFileName(_arquivoBanco);
        }

        private void CriarBackupCompactado(string diretorioParaBackup)
        {
            string arquivoBackup = ObterArquivoBackup();

            // ZipFile.CreateFromDirectory throws if the target file exists, so an older archive
            // with the same name is removed first.
            if (File.Exists(arquivoBackup)) File.Delete(arquivoBackup);

            ZipFile.CreateFromDirectory(diretorioParaBackup, arquivoBackup);
        }

        private string ObterArquivoBackup()
        {
            return Path.Combine(ObterDiretorioDaBase(), $"{_nomeBackupCompactadoSemExtensao}.zip");
        }

        private void ApagarDiretorioSeExistir(string diretorio)
        {
            if (Directory.Exists(diretorio))
                Directory.Delete(diretorio, true);
        }
    }
}
