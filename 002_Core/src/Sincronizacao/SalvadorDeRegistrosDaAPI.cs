/*
 * Writes one page of downloaded records of type T into the local database, retrying the whole
 * write, and reports success as a Task<bool>. The work runs synchronously, so the returned task is
 * already complete when the caller receives it. Failures are logged and turned into false rather
 * than thrown.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Polly;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Sincronizacao
{
    public static class SalvadorDeRegistrosDaAPI
    {
        public static Task<bool> Salvar<T>(ModelSincronizacao modelSincronizacao, IEnumerable<IModel> dadosBaixados, ISincronizadorGateway gateway) where T : class, IModel, new()
        {
            var timer = new Stopwatch();
            timer.Start();

            try
            {
                SincronizacaoLog.ComecouASalvar(modelSincronizacao.Classe.Name);

                const int NUMERO_MAXIMO_DE_TENTATIVAS = 3;
                const int SEGUNDOS_ENTRE_TENTATIVAS = 3;

                // Up to three retries, three seconds apart, for four attempts in all; the lock is
                // taken inside each attempt, so MobileBD.locker is not held during the waits.
                Policy.Handle<Exception>()
                    .WaitAndRetry(NUMERO_MAXIMO_DE_TENTATIVAS, i => TimeSpan.FromSeconds(SEGUNDOS_ENTRE_TENTATIVAS))
                    .Execute(() =>
                    {
                        lock (MobileBD.locker)
                        {
                            // The delete and the insert share one transaction, so a failed insert
                            // also undoes the table wipe of a full sync.
                            MobileBD.bd.database.RunInTransaction(() =>
                            {
                                // Durante o primeiro sync, tornar a tabela vazia antes de inserir o valor 
                                if (modelSincronizacao.SincronizarCompleto)
                                {
                                    gateway.DeleteAll(modelSincronizacao.Classe);
                                }

                                // Every item must be a T; an item of another type throws during
                                // Cast, and that counts as a failed attempt.
                                gateway.SalvarModels(dadosBaixados.Cast<T>().ToList());
                            });
                        }
                    });

                timer.Stop();
                SincronizacaoLog.SalvouRegistros(modelSincronizacao.Classe.Name, dadosBaixados.Count(), timer.Elapsed);

                return Task.FromResult(true);
            }
            catch (Exception exception)
            {
                timer.Stop();
                SincronizacaoLog.FalhaAoSalvar(modelSincronizacao.Classe.Name, timer.Elapsed, exception);
                // The false result makes the caller's model save fail without an exception
                // reaching it.
                return Task.FromResult(false);
            }
        }
    }
}
