/*
 * Saves downloaded ItemVariacao records, then fetches the image of every item that has a non-empty
 * Imagem and is not yet marked downloaded. Files go to an ItemVariacao subfolder of the system
 * images folder, up to five at a time through one shared client, with retries for each file. Each
 * downloaded item gets DownloadConcluido set and Imagem replaced by the local file path, and all
 * such items are written back in one UpdateAll. The result is true only when the record save and
 * every download succeeded.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Requisicoes;
using Core.Produtos;
using Core.Produtos.Grades.V3;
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
    public class SalvadorDeImagensItemVariacao
    {
        private const int NumeroMaximoDeConexoes = 5;

        public static async Task<bool> Salvar(ModelSincronizacao modelSincronizacao, IEnumerable<IModel> dadosBaixados, ISincronizadorGateway gateway)
        {
            // The stopwatch spans both the record save and the downloads; BaixarImagens stops it
            // and logs the elapsed time.
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            SincronizacaoLog.ComecouASalvarImagens();

            var registrosSalvos = await SalvadorDeRegistrosDaAPI.Salvar<ItemVariacao>(modelSincronizacao, dadosBaixados, gateway);

            // The pending query reads all items, not only those just saved, so images left pending
            // by earlier runs are fetched too; BaixarImagens runs even when the record save
            // failed.
            return await BaixarImagens(MobileBD.bd.database.Table<ItemVariacao>().Where(i => i.Imagem != null && i.Imagem != string.Empty && i.DownloadConcluido == false).ToList(), stopWatch) && registrosSalvos;
        }

        private static async Task<bool> BaixarImagens(ICollection<ItemVariacao> imagensComDownloadPendente, Stopwatch timer)
        {
            // The ItemVariacao subfolder keeps these files apart from the product images and is
            // created when missing.
            var diretorioImagensPorEmpresa = Path.Combine(MobileBD.DefaultPathImagensSistema, "ItemVariacao");
            ValidarECriarEstruturaDePastasDasImagensDosItensVariacao(diretorioImagensPorEmpresa);

            var quantidadeDeImagensComErro = 0;
            var sucesso = true;
            var throttler = new SemaphoreSlim(NumeroMaximoDeConexoes);
            var imagensSalvasComSucesso = new List<ItemVariacao>();
            // One client is shared by every download in this call and is disposed after all of
            // them finish.
            var client = new FlurlClient();

            await Task.WhenAll(imagensComDownloadPendente.Select(async (arquivoImagemItemVariacao) =>
            {
                try
                {
                    // At most five downloads pass this wait at once; the others wait for a
                    // released slot.
                    await throttler.WaitAsync();

                    // The file name is the item ID followed directly by ExtensaoImagem; any older
                    // file at that path is deleted first.
                    var pathImagem = Path.Combine(diretorioImagensPorEmpresa, arquivoImagemItemVariacao.ID + arquivoImagemItemVariacao.ExtensaoImagem);
                    ApagarArquivo(pathImagem);

                    // The source is ImagemUrl; Imagem is the field replaced below with the local
                    // path.
                    await IniciarDownloadDaImagemDoItemVariacao(arquivoImagemItemVariacao, pathImagem, client);

                    arquivoImagemItemVariacao.DownloadConcluido = true;
                    // From here, Imagem holds a local path, and with DownloadConcluido true the
                    // item no longer matches the pending query.
                    arquivoImagemItemVariacao.Imagem = pathImagem;
                    // The list itself is the lock object, because download tasks can finish at the
                    // same time.
                    lock (imagensSalvasComSucesso)
                    {
                        imagensSalvasComSucesso.Add(arquivoImagemItemVariacao);
                    }

                    SincronizacaoLog.SalvouImagemNoDispositivo(arquivoImagemItemVariacao);
                }
                catch (Exception exception)
                {
                    // A failed item stays unmarked and is not added to the update list, so the
                    // pending query picks it up again; the other downloads continue.
                    sucesso = false;
                    quantidadeDeImagensComErro++;
                    LogarExcecao(exception, arquivoImagemItemVariacao);
                }
                finally
                {
                    // Released in finally so a failed download still frees its slot.
                    throttler.Release();
                }

            }));

            client.Dispose();

            // Only downloaded items are written, in one UpdateAll call; a database error there is
            // logged and does not change the result.
            AtualizarImagensSalvasComSucesso(imagensSalvasComSucesso);

            timer.Stop();
            SincronizacaoLog.TerminouDeSalvarImagens(sucesso, imagensComDownloadPendente.Count, quantidadeDeImagensComErro, timer.Elapsed);

            return sucesso;
        }
        /// <summary>
        /// Exceptions of type FalhaNaRequisicaoException are not logged here; any other exception
        /// is logged with the item ID and image URL.
        /// </summary>
        private static void LogarExcecao(Exception exception, ItemVariacao arquivoImagemItemVariacao)
        {
            if (exception is FalhaNaRequisicaoException)
            {
                return;
            }

            SincronizacaoLog.FalhaAoSalvarImagemNoDispositivo(arquivoImagemItemVariacao.ID, arquivoImagemItemVariacao.ImagemUrl, exception);
        }

        private static void AtualizarImagensSalvasComSucesso(IEnumerable<ItemVariacao> imagensSalvasComSucesso)
        {
            try
            {
                MobileBD.bd.database.UpdateAll(imagensSalvasComSucesso, false);
            }
            catch (Exception exception)
            {
                SincronizacaoLog.FalhaAoAtualizarImagensSalvasComSucesso(exception);
            }
        }

        private static void ValidarECriarEstruturaDePastasDasImagensDosItensVariacao(string diretorioImagensPorEmpresa)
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

        private static async Task IniciarDownloadDaImagemDoItemVariacao(ItemVariacao arquivoImagemItemVariacao, string pathImagem, FlurlClient client)
        {
            const int NUMERO_MAXIMO_DE_TENTATIVAS = 3;
            const int SEGUNDOS_ENTRE_TENTATIVAS = 3;

            var data = await Policy.Handle<Exception>()
                .WaitAndRetryAsync(NUMERO_MAXIMO_DE_TENTATIVAS, i => TimeSpan.FromSeconds(SEGUNDOS_ENTRE_TENTATIVAS))
                .ExecuteAsync(async () => await RequisicaoFlurl.Criar(arquivoImagemItemVariacao.ImagemUrl.Replace("http://", "https://")).ComCliente(client).GetBytes(cancellationToken: default(CancellationToken)));

            File.WriteAllBytes(pathImagem, data);
        }
    }
}
