/*
 * Saves downloaded product image records, then fetches every image file still marked as pending
 * and writes it to the images folder. Salvar first stores the ArquivoImagemProduto rows through
 * SalvadorDeRegistrosDaAPI, then reads all rows with DownloadConcluido equal to 0, so files left
 * pending by earlier runs are retried too. BaixarImagens downloads up to five files at a time with
 * retries, collects the successful rows, and writes their completed flag back in one UpdateAll.
 * The result is true only when the record save and every download succeeded.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Requisicoes;
using Core.Produtos;
using Flurl.Http;
using Polly;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Sincronizacao
{
    public class SalvadorDeImagens
    {
        private const int NumeroMaximoDeConexoes = 5;

        public static async Task<bool> Salvar(ModelSincronizacao modelSincronizacao, IEnumerable<IModel> dadosBaixados, ISincronizadorGateway gateway)
        {
            // The stopwatch spans both the record save and the downloads; BaixarImagens stops it
            // and logs the elapsed time.
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            SincronizacaoLog.ComecouASalvarImagens();

            // Salvar a estrutura que indica de qual arquivo a imagem se refere
            var registrosSalvos = await SalvadorDeRegistrosDaAPI.Salvar<ArquivoImagemProduto>(modelSincronizacao, dadosBaixados, gateway);
            
            // BaixarImagens is evaluated first, so the downloads run even when the record save
            // failed, and only then are the two flags combined.
            return await BaixarImagens(MobileBD.bd.database.Table<ArquivoImagemProduto>().Where(a => a.DownloadConcluido == 0).ToList(), stopWatch) && registrosSalvos;
        }

        private static async Task<bool> BaixarImagens(ICollection<ArquivoImagemProduto> imagensComDownloadPendente, Stopwatch timer)
        {
            var diretorioImagensPorEmpresa = MobileBD.DefaultPathImagensSistema;
            // Creates the folder when it is missing so File.WriteAllBytes has a place to write.
            ValidarECriarEstruturaDePastasDasImagensDosProdutos(diretorioImagensPorEmpresa);

            var quantidadeDeImagensComErro = 0;
            var sucesso = true;
            var throttler = new SemaphoreSlim(NumeroMaximoDeConexoes);
            var imagensSalvasComSucesso = new List<ArquivoImagemProduto>();
            var travaResultados = new object();
            // One client is shared by all downloads in this call and is disposed once they have
            // all finished.
            var client = new FlurlClient();

            // The lambdas run at the same time and update sucesso, the counter and the List, so
            // these are updated under a lock.
            await Task.WhenAll(imagensComDownloadPendente.Select(async (arquivoImagemProduto) =>
            {
                try
                {
                    // At most five downloads pass this wait at once; the others wait for a
                    // released slot.
                    await throttler.WaitAsync();

                    // The file name is the record ID followed directly by ExtensaoImagem, e.g. ID
                    // 42 with ".jpg" gives 42.jpg; any older file at that path is deleted first.
                    var pathImagem = Path.Combine(diretorioImagensPorEmpresa, arquivoImagemProduto.ID + arquivoImagemProduto.ExtensaoImagem);
                    ApagarArquivo(pathImagem);

                    await IniciarDownloadDaImagemDoProduto(arquivoImagemProduto, pathImagem, client);

                    // The flag changes only in memory here; it reaches the database in
                    // AtualizarImagensSalvasComSucesso after all downloads end.
                    arquivoImagemProduto.DownloadConcluido = 1;
                    lock (travaResultados)
                    {
                        imagensSalvasComSucesso.Add(arquivoImagemProduto);
                    }
                    SincronizacaoLog.SalvouImagemNoDispositivo(arquivoImagemProduto);
                }
                catch (Exception exception)
                {
                    // A failed image only counts as an error; the other downloads continue, and
                    // its row is left out of the update, so it stays pending for a later run.
                    lock (travaResultados)
                    {
                        sucesso = false;
                        quantidadeDeImagensComErro++;
                    }
                    LogarExcecao(exception, arquivoImagemProduto);
                }
                finally
                {
                    // Released in finally so a failed download still frees its slot.
                    throttler.Release();
                }
            }));

            client.Dispose();

            // Only rows whose file was written are updated; when nothing succeeded, an empty list
            // is passed.
            AtualizarImagensSalvasComSucesso(imagensSalvasComSucesso);

            timer.Stop();
            SincronizacaoLog.TerminouDeSalvarImagens(sucesso, imagensComDownloadPendente.Count, quantidadeDeImagensComErro, timer.Elapsed);

            return sucesso;
        }

        /// <summary>
        /// Exceptions of type FalhaNaRequisicaoException are not logged here; any other exception
        /// is logged with the record ID and image URL.
        /// </summary>
        private static void LogarExcecao(Exception exception, ArquivoImagemProduto arquivoImagemProduto)
        {
            if (exception is FalhaNaRequisicaoException)
            {
                return;
            }

            SincronizacaoLog.FalhaAoSalvarImagemNoDispositivo(arquivoImagemProduto.ID, arquivoImagemProduto.ImagemUrl, exception);
        }

        /// <summary>
        /// A database error here is logged and swallowed, so it does not change the value
        /// BaixarImagens returns.
        /// </summary>
        private static void AtualizarImagensSalvasComSucesso(IEnumerable<ArquivoImagemProduto> imagensSalvasComSucesso)
        {
            try
            {
                // UpdateAll para fazer o update em uma transação, pois o SQlite-net roda todo UPDATE em uma transação.
                MobileBD.bd.database.UpdateAll(imagensSalvasComSucesso, false);
            }
            catch (Exception exception)
            {
                SincronizacaoLog.FalhaAoAtualizarImagensSalvasComSucesso(exception);
            }
        }

        private static void ValidarECriarEstruturaDePastasDasImagensDosProdutos(string diretorioImagensPorEmpresa)
        {
            if (!Directory.Exists(diretorioImagensPorEmpresa))
            {
                Directory.CreateDirectory(diretorioImagensPorEmpresa);
            }
        }

        private static void ApagarArquivo(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private static async Task IniciarDownloadDaImagemDoProduto(ArquivoImagemProduto arquivoImagemProduto, string pathImagem, FlurlClient client)
        {
            const int NUMERO_MAXIMO_DE_TENTATIVAS = 3;
            const int SEGUNDOS_ENTRE_TENTATIVAS = 3;

            var data = await Policy.Handle<Exception>()
                .WaitAndRetryAsync(NUMERO_MAXIMO_DE_TENTATIVAS, i => TimeSpan.FromSeconds(SEGUNDOS_ENTRE_TENTATIVAS))
                .ExecuteAsync(async () => await RequisicaoFlurl.Criar(arquivoImagemProduto.ImagemUrl.Replace("http://", "https://")).ComCliente(client).GetBytes(cancellationToken: default(CancellationToken)));
            File.WriteAllBytes(pathImagem, data);
        }
    }
}
