// Part of the device stand-in: the Android host. One UI loop (Post/PostDelayed/RodarAteOcioso), the app's data
// folder, the screen's lines (toasts, notifications, intents to other apps), the application object, the activity
// stack with its lifecycle and results, and the dialogs shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Host
{
    public static partial class Dispositivo
    {
        sealed class Tarefa
        {
            public Action Acao;
            public long Quando;
            public long Ordem;
            public object Marca;
        }

        static readonly object trava = new object();
        static readonly List<Tarefa> fila = new List<Tarefa>();
        static readonly List<string> linhas = new List<string>();
        static readonly List<Activity> atividades = new List<Activity>();
        static readonly List<object> dialogos = new List<object>();
        static readonly System.Diagnostics.Stopwatch relogio = System.Diagnostics.Stopwatch.StartNew();
        static long ordem;
        static int operacoesPendentes;
        static Thread threadDaUi;
        static string pastaDeDados;
        static ContextoDaUi contextoDaUi;

        /// <summary>Raised (on the thread that called Mostrar) for every line shown on the device's screen.</summary>
        public static event Action<string> LinhaMostrada;

        /// <summary>The device's data folder (FilesDir, SharedPreferences, databases, Essentials' AppDataDirectory).</summary>
        public static string PastaDeDados
        {
            get => pastaDeDados;
            set
            {
                if (value != null) Directory.CreateDirectory(value);
                pastaDeDados = value;
            }
        }

        /// <summary>The app's package name (the manifest's package), "app.droid" until the manifest is read.</summary>
        public static string NomeDoPacote { get; set; } = "app.droid";

        public static string VersaoNome { get; set; } = "1.0";
        public static int VersaoCodigo { get; set; } = 1;

        /// <summary>The app's assembly (its activities, Resource class, application class).</summary>
        public static Assembly AssemblyDoApp { get; private set; }

        /// <summary>The theme of the application (the manifest's android:theme or [Application(Theme)]), 0 if none.</summary>
        public static int TemaDoApp { get; set; }

        /// <summary>Permissions (Manifest.Permission.X) the user denies; every other one is granted.</summary>
        public static HashSet<string> PermissoesNegadas { get; } = new HashSet<string>();

        public static Application Aplicacao { get; private set; }

        public static bool EhThreadDaUi => threadDaUi == null || Thread.CurrentThread == threadDaUi;

        /// <summary>The synchronization context of the UI loop (await on the UI thread comes back through it).</summary>
        public static SynchronizationContext ContextoDeSincronizacao => contextoDaUi ??= new ContextoDaUi();

        #region UI loop

        public static void Post(Action acao) => PostDelayed(acao, 0);

        public static void PostDelayed(Action acao, long ms) => PostDelayed(acao, ms, null);

        /// <summary>Queues work on the UI loop after ms milliseconds; marca groups it so it can be removed (Handler.RemoveCallbacks).</summary>
        public static void PostDelayed(Action acao, long ms, object marca)
        {
            if (acao == null) throw new ArgumentNullException(nameof(acao));
            lock (trava)
            {
                fila.Add(new Tarefa { Acao = acao, Quando = relogio.ElapsedMilliseconds + Math.Max(0, ms), Ordem = ordem++, Marca = marca });
                Monitor.PulseAll(trava);
            }
        }

        /// <summary>Removes queued work: all with the mark, or only the given action under it.</summary>
        public static void Remover(object marca, Action acao = null)
        {
            lock (trava) fila.RemoveAll(t => Equals(t.Marca, marca) && (acao == null || t.Acao == acao));
        }

        /// <summary>Work started on the UI loop that hasn't finished (async void handlers); RodarAteOcioso waits for it.</summary>
        public static void IniciarOperacao()
        {
            lock (trava) operacoesPendentes++;
        }

        public static void ConcluirOperacao()
        {
            lock (trava)
            {
                operacoesPendentes--;
                Monitor.PulseAll(trava);
            }
        }

        /// <summary>
        /// Runs the UI loop on the calling thread (which becomes the UI thread) until nothing is queued that is due within
        /// the limit (10 s by default) and no async work started on the loop is pending, on the loop or off it
        /// (TrabalhoEmSegundoPlano). An exception escaping the app's
        /// code goes to Java.Lang.Thread.DefaultUncaughtExceptionHandler and then stops the loop (the app crashed).
        /// </summary>
        public static void RodarAteOcioso(TimeSpan? limite = null)
        {
            threadDaUi ??= Thread.CurrentThread;
            if (Thread.CurrentThread != threadDaUi) throw new InvalidOperationException("RodarAteOcioso must run on the UI thread.");
            // The UI thread keeps the loop's context (as Android's main thread does), so work the app starts from a
            // tap outside this call (async handlers, awaits) still comes back to the loop.
            SynchronizationContext.SetSynchronizationContext(ContextoDeSincronizacao);
            MarcarThreadDaUi();
            {
                var fim = relogio.ElapsedMilliseconds + (long)(limite ?? TimeSpan.FromSeconds(10)).TotalMilliseconds;
                while (true)
                {
                    Tarefa proxima;
                    lock (trava)
                    {
                        var agora = relogio.ElapsedMilliseconds;
                        proxima = fila.Where(t => t.Quando <= agora).OrderBy(t => t.Quando).ThenBy(t => t.Ordem).FirstOrDefault();
                        if (proxima == null)
                        {
                            var aguardando = fila.Where(t => t.Quando <= fim).Select(t => t.Quando).DefaultIfEmpty(long.MaxValue).Min();
                            var segundoPlano = TrabalhoEmSegundoPlanoEmCurso(agora);
                            if ((aguardando == long.MaxValue && operacoesPendentes <= 0 && !segundoPlano) || agora >= fim) return;
                            Monitor.Wait(trava, (int)Math.Max(1, Math.Min(Math.Min(aguardando, fim) - agora, segundoPlano ? 50 : long.MaxValue)));
                            continue;
                        }
                        fila.Remove(proxima);
                        quietoDesde = -1;
                    }
                    Executar(proxima.Acao);
                }
            }
        }

        /// <summary>Runs one piece of the app's work on the UI thread, as the loop does.</summary>
        internal static void Executar(Action acao)
        {
            try
            {
                acao();
            }
            catch (Exception e)
            {
                var throwable = e as Java.Lang.Throwable ?? new Java.Lang.Throwable(e.Message, new ExcecaoDotNet(e));
                Java.Lang.Thread.DefaultUncaughtExceptionHandler?.UncaughtException(Java.Lang.Thread.CurrentThread(), throwable);
                throw;
            }
        }

        sealed class ExcecaoDotNet : Java.Lang.Throwable
        {
            public ExcecaoDotNet(Exception e) : base(e.ToString()) { }
        }

        /// <summary>The UI loop's SynchronizationContext: Post queues on the loop, Send runs inline on the UI thread.</summary>
        sealed class ContextoDaUi : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Dispositivo.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (EhThreadDaUi) { d(state); return; }
                using (var feito = new ManualResetEventSlim())
                {
                    Exception erro = null;
                    Dispositivo.Post(() => { try { d(state); } catch (Exception e) { erro = e; } finally { feito.Set(); } });
                    feito.Wait();
                    if (erro != null) throw erro;
                }
            }

            public override void OperationStarted() => IniciarOperacao();
            public override void OperationCompleted() => ConcluirOperacao();
            public override SynchronizationContext CreateCopy() => this;
        }

        #endregion

        /// <summary>
        /// Runs the UI loop until the condition holds (checked after each piece of work and while waiting), or the limit
        /// (10 s by default) passes; returns whether it holds.
        /// </summary>
        public static bool RodarAte(Func<bool> condicao, TimeSpan? limite = null)
        {
            var fim = DateTime.UtcNow + (limite ?? TimeSpan.FromSeconds(10));
            while (!condicao())
            {
                var resta = fim - DateTime.UtcNow;
                if (resta <= TimeSpan.Zero) return condicao();
                RodarAteOcioso(resta < TimeSpan.FromMilliseconds(50) ? resta : TimeSpan.FromMilliseconds(50));
                if (!condicao()) Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>Whether the device is on a network (ConnectivityManager, Essentials' Connectivity).</summary>
        public static bool TemInternet { get; set; } = true;

        static readonly Dictionary<string, string> arquivosDasUris = new Dictionary<string, string>();

        /// <summary>Gives a content:// URI (a FileProvider's) the file of the device it stands for.</summary>
        public static void RegistrarUriDeArquivo(Android.Net.Uri uri, string arquivo)
        {
            lock (arquivosDasUris) arquivosDasUris[uri.ToString()] = arquivo;
        }

        /// <summary>The file a file:// or registered content:// URI names.</summary>
        public static string ArquivoDaUri(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file") return uri.Path;
            lock (arquivosDasUris)
                if (arquivosDasUris.TryGetValue(uri.ToString(), out var arquivo)) return arquivo;
            throw new FileNotFoundException("No content provider: " + uri);
        }

        #region Screen lines

        /// <summary>Shows a line on the device's screen (toast, notification, another app opened...).</summary>
        public static void Mostrar(string linha)
        {
            lock (linhas) linhas.Add(linha);
            LinhaMostrada?.Invoke(linha);
        }

        public static IReadOnlyList<string> Linhas
        {
            get { lock (linhas) return linhas.ToList(); }
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// The dialog on top of the activity on top (Dialog, AlertDialog, DialogFragment's dialog...), or null. A dialog
        /// belongs to the window of its activity: one shown by an activity that another covers stays behind it.
        /// </summary>
        public static object DialogoAtual
        {
            get
            {
                var topo = AtividadeAtual;
                lock (dialogos) return dialogos.LastOrDefault(d => donos[d] == null || donos[d] == topo);
            }
        }

        public static IReadOnlyList<object> Dialogos
        {
            get { lock (dialogos) return dialogos.ToList(); }
        }

        static readonly Dictionary<object, Activity> donos = new Dictionary<object, Activity>();

        /// <summary>Shows a dialog over the activity of its context (the one on top if the context is no activity's).</summary>
        public static void MostrarDialogo(object d, Context contexto = null)
        {
            while (contexto is ContextWrapper w && !(contexto is Activity)) contexto = w.BaseContext;
            var dono = contexto as Activity ?? AtividadeAtual;
            lock (dialogos)
            {
                dialogos.Remove(d);
                dialogos.Add(d);
                donos[d] = dono;
            }
        }

        public static void FecharDialogo(object d)
        {
            lock (dialogos)
            {
                dialogos.Remove(d);
                donos.Remove(d);
            }
        }

        #endregion
    }
}
