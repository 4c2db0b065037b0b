/*
 * Turns a sync progress event into a dialog message, an indeterminate flag and a percentage, then
 * pushes them to the device's progress dialog on the main thread.
 */
using Core.Infraestrutura.Utils;
using System;
using System.Threading;

namespace Core.Sincronizacao
{
    public class ProgressoSincronizacaoHelper
    {
        private readonly IDeviceContext _context;

        public ProgressoSincronizacaoHelper(IDeviceContext context)
        {
            _context = context;
        }

        public void ComunicarProgressoSincronizacao(ProgressoSincronizacaoEventArgs progressoSincronizacaoEventArgs)
        {
            string mensagem;
            var indeterminado = false;
            var progresso = (float)progressoSincronizacaoEventArgs.Progresso;
            var progressoFinal = progressoSincronizacaoEventArgs.ProgressoFinal;

            // Only Iniciando makes the bar indeterminate; Finalizado and any unknown stage force
            // the progress to 100 and show the finished text.
            switch (progressoSincronizacaoEventArgs.Etapa)
            {
                case EtapasSincronizacao.Iniciando:
                    indeterminado = true;
                    mensagem = "Iniciando...";
                    break;
                case EtapasSincronizacao.EnviandoAlteracoesLocais:
                    mensagem = "Enviando...";
                    break;
                case EtapasSincronizacao.BuscandoAlteracoesServidor:
                    mensagem = "Baixando...";
                    break;
                case EtapasSincronizacao.Preparando:
                    mensagem = "Preparando...";
                    break;
                case EtapasSincronizacao.Finalizado:
                    mensagem = "Finalizado!";
                    progresso = 100;
                    break;
                default:
                    mensagem = "Finalizado!";
                    progresso = 100;
                    break;
            }

            // A time line is added only when an estimate was set and the description is not blank.
            // Example: description "produtos" with 2 minutes left gives "Produtos: 2 minutos
            // restantes."; 1 minute or less keeps both words singular. Minutes print as a raw
            // double formatted in the current culture.
            if (progressoSincronizacaoEventArgs.Estimativa != TimeSpan.MinValue && !string.IsNullOrWhiteSpace(progressoSincronizacaoEventArgs.Descricao))
            {
                mensagem += $"\n{Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(progressoSincronizacaoEventArgs.Descricao)}: {progressoSincronizacaoEventArgs.Estimativa.TotalMinutes} minuto{(progressoSincronizacaoEventArgs.Estimativa.TotalMinutes > 1 ? "s" : string.Empty)} restante{(progressoSincronizacaoEventArgs.Estimativa.TotalMinutes > 1 ? "s" : string.Empty)}.";
            }

            // Both dialog updates run inside one main-thread call, final progress first, using the
            // values captured above.
            _context.RunOnMainThread(() =>
            {
                _context.AtualizarProgressoFinalDialog(progressoFinal);
                _context.AtualizarDialogProgresso(mensagem, indeterminado, progresso);
            });
        }
    }
}
