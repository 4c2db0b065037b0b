/*
 * Runs one-off schema and data migrations on the mobile database files found on the device, and
 * stores each completion as a boolean user preference so the migration does not run again.
 * ExecutarMigracoes lists the files once, then runs the temporary group before the permanent
 * group. A temporary migration has one global flag, set only after the loop over all
 * non-multiconta files ends without an exception. A permanent migration has one flag per file, so
 * a file created later still gets it. Each migration gets an open connection that is closed after
 * it returns, and errors are logged rather than rethrown.
 */
using System;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Inicializacao.Migracoes;
using Core.Infraestrutura.PreferenciasDoUsuario;
using Core.Infraestrutura.Utils;

namespace Core.Infraestrutura.Inicializacao
{
    public static class InicializacaoService
    {
        /// <summary>
        /// These keys mark each migration as done. Changing a key's text makes its migration run
        /// again everywhere, because the old flag is no longer looked up.
        /// </summary>
        private const string ChaveMigracaoForcarSincronizacaoTodosClientes =
            "migracao_forcar_sincronizacao_todos_clientes";

        private const string ChaveMigracaoCriacaoIndiceNomeOrdenavelClientes =
            "migracao_criacao_indice_nome_ordenavel_clientes";

        private const string ChaveMigracaoCriacaoIndiceTitulosAbertosVencidos =
            "migracao_criacao_indice_titulos_abertos_vencidos";

        public static void ExecutarMigracoes()
        {
            var todosOsBancos = MobileBD.BuscarBancosExistentes();

            ExecutarMigracoesTemporarias(todosOsBancos);
            ExecutarMigracoesPermanentes(todosOsBancos);
        }

        private static void ExecutarMigracoesTemporarias(ArquivosDeBancoDoMobile todosOsBancos)
        {
            ExecutarMigracaoTemporaria(
                ChaveMigracaoForcarSincronizacaoTodosClientes,
                todosOsBancos,
                MigracaoForcarSincronizacaoTodosClientes.Executar);
        }

        private static void ExecutarMigracoesPermanentes(ArquivosDeBancoDoMobile todosOsBancos)
        {
            ExecutarMigracaoPermanente(
                ChaveMigracaoCriacaoIndiceNomeOrdenavelClientes,
                todosOsBancos,
                MigracaoCriacaoIndiceNomeOrdenavelClientes.Executar);

            ExecutarMigracaoPermanente(
                ChaveMigracaoCriacaoIndiceTitulosAbertosVencidos,
                todosOsBancos,
                MigracaoCriacaoIndiceTitulosAbertosVencidos.Executar);
        }

        /// <summary>
        /// If any file throws, the catch skips DefinirMigracaoComoConcluida. The whole migration
        /// then reruns on the next start, including on files it already updated. A file added after
        /// the flag is set never receives the migration.
        /// </summary>
        private static void ExecutarMigracaoTemporaria(
            string chave,
            ArquivosDeBancoDoMobile bancos,
            Action<SQLite.SQLiteConnection> migracao)
        {
            try
            {
                if (MigracaoJaFoiRealizada(chave))
                {
                    return;
                }

                foreach (var banco in bancos)
                {
                    // Files that MulticontasBD recognises are skipped. The done flags themselves
                    // are read and written through that database's preferencias table.
                    if (!MulticontasBD.EhMulticontasBD(banco))
                    {
                        ExecutarMigracao(banco, migracao);
                    }
                }

                DefinirMigracaoComoConcluida(chave);
            }
            catch (Exception exception)
            {
                DevLogGateway.LogarErro(new Exception(
                    $"Erro ao executar migração temporária - {chave} - {exception.Message}"));
            }
        }

        /// <summary>
        /// The done check is per file. For a file whose name without extension is loja1, the key
        /// becomes migracao_criacao_indice_titulos_abertos_vencidos_loja1. An exception stops the
        /// loop for the remaining files, while files already handled keep their flags and are
        /// skipped next time.
        /// </summary>
        private static void ExecutarMigracaoPermanente(
            string chave,
            ArquivosDeBancoDoMobile bancos,
            Action<SQLite.SQLiteConnection> migracao)
        {
            try
            {
                foreach (var banco in bancos)
                {
                    if (!MulticontasBD.EhMulticontasBD(banco))
                    {
                        var chaveWithBanco = ObterNomeMigracaoPermanente(banco, chave);

                        if (!MigracaoJaFoiRealizada(chaveWithBanco))
                        {
                            ExecutarMigracao(banco, migracao);
                            // The flag is set only after the migration returns. The index
                            // migrations catch and log their own SQL errors, so a failed index
                            // creation is still marked as done.
                            DefinirMigracaoComoConcluida(chaveWithBanco);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                DevLogGateway.LogarErro(new Exception(
                    $"Erro ao executar migração permanente - {chave} - {exception.Message}"));
            }
        }

        private static void ExecutarMigracao(
            System.IO.FileInfo banco,
            Action<SQLite.SQLiteConnection> migracao)
        {
            // Opens a connection by the file's name without extension, hands it to the migration
            // and closes it afterwards.
            var databaseNameWithoutExtension = MobileBD.bd.ObterNomeDoBancoSemExtensao(banco);
            var dbConnection = MobileBD.bd.ObterInstanciaDoBanco(databaseNameWithoutExtension);

            migracao(dbConnection);

            MobileBD.bd.Fechar(dbConnection);
        }

        private static string ObterNomeMigracaoPermanente(System.IO.FileInfo banco, string chave)
        {
            var nomeDoBanco = MobileBD.bd.ObterNomeDoBancoSemExtensao(banco);
            return $"{chave}_{nomeDoBanco}";
        }

        /// <summary>
        /// A missing key reads as false, so on a fresh install each migration runs once.
        /// </summary>
        private static bool MigracaoJaFoiRealizada(string chaveDasPreferencias)
        {
            var preferencias = new PreferenciasDoUsuarioUseCase();

            return preferencias.ObterBool(chaveDasPreferencias, false);
        }

        private static void DefinirMigracaoComoConcluida(string chaveDasPreferencias)
        {
            var preferencias = new PreferenciasDoUsuarioUseCase();

            preferencias.SalvarPreferencia(chaveDasPreferencias, true);
        }
    }
}
