/*
 * Sorts a set of database file paths into one multi-account database and the company databases,
 * and drops any path that is neither. It then enumerates them with the multi-account file first.
 * The checks in MulticontasBD and MobileBD run once, in the constructor, and Caminhos and
 * enumeration both read the stored results.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core.Infraestrutura.Database
{
    public class ArquivosDeBancoDoMobile : IEnumerable<FileInfo>
    {
        public ArquivosDeBancoDoMobile(IEnumerable<string> arquivosDeBancoDoMobile)
        {
            List<FileInfo> tempEmpresas = new List<FileInfo>();
            var arquivos = arquivosDeBancoDoMobile.Select(s => new FileInfo(s));
            foreach (FileInfo fileInfo in arquivos)
            {
                if (MulticontasBD.EhMulticontasBD(fileInfo))
                {
                    // When more than one path passes this check, the last one is kept, and
                    // continue keeps it out of the company list even if MobileBD would also accept
                    // it.
                    Multiconta = fileInfo;
                    continue;
                }

                if (MobileBD.EhBancoDeEmpresa(fileInfo))
                    tempEmpresas.Add(fileInfo);
            }
            Empresas = tempEmpresas;
        }

        public FileInfo Multiconta { get; }
        public IEnumerable<FileInfo> Empresas { get; }

        public List<string> Caminhos => this.Select(fileInfo => fileInfo.FullName).ToList();

        public IEnumerator<FileInfo> GetEnumerator()
        {
            if (Multiconta != null)
                yield return Multiconta;

            foreach (var empresa in Empresas)
                yield return empresa;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
