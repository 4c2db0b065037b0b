/*
 * Device services the core layer calls on the platform: running work on the main or a background
 * thread, a progress dialog, memory and bitmap sizing, version and platform info, a sandbox
 * switch, and logging of events, errors and user properties. It extends ISynchronizeInvoke, so
 * callers can also marshal calls through Invoke and check InvokeRequired.
 */
using System;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using System.ComponentModel;
using System.Collections.Generic;

using System.Threading.Tasks;

namespace Core.Infraestrutura.Utils
{
    public interface IDeviceContext : ISynchronizeInvoke
    {
        void RunOnBackgroundThread(Action action);
        void RunOnMainThread(Action action);
        /// <summary>
        /// The Obsolete attributes point to the Novo methods, which supersede this opener and the
        /// older async closer.
        /// </summary>
        [Obsolete("Utilizar NovoIniciarDialogProgresso()")]
        void IniciarDialogProgresso(string titulo, string mensagem);
        void NovoIniciarDialogProgresso(string titulo, string mensagem);
        /// <summary>
        /// Takes a float progress value together with a flag for indeterminate progress.
        /// </summary>
        void AtualizarDialogProgresso(string mensagem, bool indeterminado, float progresso);
        void AtualizarProgressoFinalDialog(int progressoFinal);
        void FecharDialogProgresso();
        [Obsolete("Utilizar NovoFecharDialogProgressoAsync()")]
        Task FecharDialogProgressoAsync();
        Task NovoFecharDialogProgressoAsync();
        int CalcularMemoriaAplicativo();
        /// <summary>
        /// Returns the bitmap as IDisposable, so the caller owns it and should dispose it;
        /// CalcularTamanhoBitmap takes that same object back.
        /// </summary>
        IDisposable GerarBitmap(string base64, int altura, int largura);
        int CalcularTamanhoBitmap(IDisposable bitmap);
        String VersaoAplicativo { get; }
        String Versao { get; }
        String VersaoPlataforma { get; }
        Plataforma Plataforma { get; }
        /// <summary>
        /// Sandbox mode is keyed by a string the caller supplies, read here and set by
        /// HabilitarModoSandbox.
        /// </summary>
        Boolean EstaEmModoSandbox(string chaveModoSandbox);
        void HabilitarModoSandbox(string chaveModoSandbox, bool habilitar);
        /// <summary>
        /// Events carry string properties, errors can be logged with or without them, and
        /// DefinirPropriedadesDoUsuario attaches properties to the user.
        /// </summary>
        void LogarEvento(string nomeDoEvento, IDictionary<string, string> propriedades);
        void LogarErro(Exception exception);
        void LogarErro(Exception exception, IDictionary<string, string> propriedades);
        void DefinirPropriedadesDoUsuario(IDictionary<string, string> propriedades);
    }
}
