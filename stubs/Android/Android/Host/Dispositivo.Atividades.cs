// Part of the device stand-in: starting the app, the activity stack (start, results, finish, back), implicit intents
// (the app's intent filters, or other apps of the device shown as a line) and broadcasts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Host
{
    public static partial class Dispositivo
    {
        static readonly List<(BroadcastReceiver Receptor, IntentFilter Filtro)> receptores = new List<(BroadcastReceiver, IntentFilter)>();

        /// <summary>Another app installed on the device: what it is, its package and the intents it takes.</summary>
        public sealed class AplicativoExterno
        {
            public AplicativoExterno(string nome, string pacote, Func<Intent, bool> atende)
            {
                Nome = nome;
                Pacote = pacote;
                Atende = atende;
            }

            public string Nome { get; }
            public string Pacote { get; }
            public Func<Intent, bool> Atende { get; }
        }

        static bool Esquema(Intent i, params string[] esquemas) => i.Data?.Scheme is string s && esquemas.Contains(s.ToLowerInvariant());

        /// <summary>The other apps of the device (the host may add or remove some, e.g. take out the PDF reader).</summary>
        public static List<AplicativoExterno> AplicativosExternos { get; } = new List<AplicativoExterno>
        {
            new AplicativoExterno("Loja", "com.android.vending", i => i.Action == Intent.ActionView
                && (Esquema(i, "market") || i.Data?.Host == "play.google.com")),
            new AplicativoExterno("Mapas", "com.google.android.apps.maps", i => i.Action == Intent.ActionView
                && (Esquema(i, "geo", "google.navigation") || i.Data?.Host == "maps.google.com")),
            new AplicativoExterno("Leitor de PDF", "com.google.android.apps.docs", i => i.Action == Intent.ActionView
                && i.Type == "application/pdf"),
            new AplicativoExterno("Galeria", "com.google.android.apps.photos", i => i.Action == Intent.ActionView
                && (i.Type?.StartsWith("image/") ?? false)),
            new AplicativoExterno("Navegador", "com.android.chrome", i => i.Action == Intent.ActionView
                && Esquema(i, "http", "https") && i.Type == null),
            new AplicativoExterno("Telefone", "com.android.dialer", i => (i.Action == Intent.ActionDial || i.Action == Intent.ActionCall)
                && (i.Data == null || Esquema(i, "tel"))),
            new AplicativoExterno("E-mail", "com.google.android.gm", i => (i.Action == Intent.ActionSendto && Esquema(i, "mailto"))
                || ((i.Action == Intent.ActionSend || i.Action == Intent.ActionSendMultiple) && i.Type != null)),
            new AplicativoExterno("WhatsApp", "com.whatsapp", i => (i.Action == Intent.ActionSend && i.Type != null)
                || (i.Action == Intent.ActionView && (i.Data?.Host == "wa.me" || i.Data?.Host == "api.whatsapp.com"))),
            new AplicativoExterno("Compartilhar", "android", i => i.Action == Intent.ActionChooser),
            new AplicativoExterno("Configurações", "com.android.settings", i => i.Action != null && i.Action.StartsWith("android.settings.")),
        };

        /// <summary>The activity stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Atividades
        {
            get { lock (atividades) return atividades.ToList(); }
        }

        /// <summary>The activity on top (the one on screen), or null when the app has none open.</summary>
        public static Activity AtividadeAtual
        {
            get { lock (atividades) return atividades.LastOrDefault(a => !a.IsFinishing) ?? atividades.LastOrDefault(); }
        }

        /// <summary>The [Activity(MainLauncher = true)] class of the app.</summary>
        public static Type AtividadePrincipal { get; private set; }

        /// <summary>
        /// Starts the app as Android does: registers its Resource class, reads its manifest (package, version, theme),
        /// creates its [Application] class and runs OnCreate, then starts the MainLauncher activity; runs the loop until idle.
        /// Reiniciado: the phone has just booted: the app's process starts for the BOOT_COMPLETED broadcast (its receivers
        /// get it) and no screen is opened; alarms set before (kept in memory, as Android keeps them until a reboot) are gone.
        /// </summary>
        public static void Iniciar(Assembly app, string pastaDeDados, bool reiniciado = false)
        {
            threadDaUi = System.Threading.Thread.CurrentThread;
            System.Threading.SynchronizationContext.SetSynchronizationContext(ContextoDeSincronizacao);
            MarcarThreadDaUi();
            // ReactiveUI's main thread scheduler (ObserveOn(RxApp.MainThreadScheduler)) is the UI loop, as on Android.
            ReactiveUI.RxApp.MainThreadScheduler = new System.Reactive.Concurrency.SynchronizationContextScheduler(ContextoDeSincronizacao, false);
            // ReactiveUI's Android widget observation (a Bind to a TextView's Text hears TextChanged), as its Android build registers.
            Splat.Locator.CurrentMutable.Register(() => new Widget.ObservacaoDeWidgets(), typeof(ReactiveUI.ICreatesObservableForProperty));
            AssemblyDoApp = app;
            PastaDeDados = pastaDeDados;
            var tipos = TiposDe(app);
            var recurso = tipos.FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null);
            if (recurso != null) Recursos.Registrar(recurso);
            LerManifesto();

            var tipoDaAplicacao = tipos.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            var atributo = tipoDaAplicacao?.GetCustomAttribute<ApplicationAttribute>();
            if (atributo?.Theme != null && Recursos.Referencia(atributo.Theme) is int tema && tema != 0) TemaDoApp = tema;
            Aplicacao = tipoDaAplicacao == null ? new Application() : (Application)Criar(tipoDaAplicacao);
            Aplicacao.AnexarContextoBase(new ContextImpl { Dono = Aplicacao });

            AtividadePrincipal = tipos.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Executar(() => Aplicacao.OnCreate());
            if (reiniciado) EnviarTransmissao(Aplicacao, new Intent(Intent.ActionBootCompleted));
            else AbrirAplicativo();
            RodarAteOcioso();
        }

        /// <summary>
        /// The app's icon on the launcher: starts the MainLauncher activity in a new task; with the app's task already
        /// open it only comes to the front (nothing is started).
        /// </summary>
        public static void AbrirAplicativo()
        {
            if (AtividadePrincipal == null || Atividades.Count > 0) return;
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher)
                .SetComponent(new ComponentName(Aplicacao, AtividadePrincipal)).AddFlags(ActivityFlags.NewTask);
            IniciarAtividade(Aplicacao, intent, null);
        }

        static Type[] TiposDe(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        /// <summary>Creates an app object the way Xamarin does: the default ctor, else the (IntPtr, JniHandleOwnership) one.</summary>
        static object Criar(Type tipo)
        {
            var padrao = tipo.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (padrao != null) return padrao.Invoke(null);
            var jni = tipo.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
            if (jni != null) return jni.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            throw new Java.Lang.RuntimeException($"Unable to instantiate {tipo.FullName}: no default constructor");
        }

        /// <summary>Reads AndroidManifest.xml (beside the program, or beside the res/ folder): package, version, theme.</summary>
        static void LerManifesto()
        {
            var candidatos = new[]
            {
                Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"),
                Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"),
                Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Recursos.Pasta)) ?? "", "AndroidManifest.xml"),
                Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Recursos.Pasta)) ?? "", "Properties", "AndroidManifest.xml")
            };
            var arquivo = candidatos.FirstOrDefault(File.Exists);
            if (arquivo == null) return;
            var manifesto = XElement.Load(arquivo);
            XName Android(string n) => XName.Get(n, Recursos.NsAndroid);
            NomeDoPacote = (string)manifesto.Attribute("package") ?? NomeDoPacote;
            VersaoNome = (string)manifesto.Attribute(Android("versionName")) ?? VersaoNome;
            if (int.TryParse((string)manifesto.Attribute(Android("versionCode")), out var codigo)) VersaoCodigo = codigo;
            var tema = (string)manifesto.Element("application")?.Attribute(Android("theme"));
            if (tema != null && Recursos.Referencia(tema) is int id && id != 0) TemaDoApp = id;
        }

        #region Intents

        static IEnumerable<Type> AtividadesDoApp()
            => AssemblyDoApp == null ? Enumerable.Empty<Type>() : TiposDe(AssemblyDoApp).Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract);

        /// <summary>The app's activity class an intent names (explicitly, or by one of its [IntentFilter]s), or null.</summary>
        static Type AtividadeDoIntent(Intent intent)
        {
            var componente = intent.Component;
            if (componente != null)
            {
                if (componente.Tipo != null) return componente.Tipo;
                return AtividadesDoApp().FirstOrDefault(t => t.FullName == componente.ClassName
                    || string.Equals(componente.PackageName + componente.ShortClassName, t.FullName, StringComparison.OrdinalIgnoreCase)
                    || t.GetCustomAttribute<ActivityAttribute>()?.Name == componente.ClassName);
            }
            if (intent.Package != null && intent.Package != NomeDoPacote) return null;
            return AtividadesDoApp().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => FiltroAtende(f, intent)));
        }

        static bool FiltroAtende(IntentFilterAttribute f, Intent intent)
        {
            if (intent.Action == null || !f.Actions.Contains(intent.Action)) return false;
            var categorias = f.Categories ?? new string[0];
            if ((intent.Categories ?? new string[0]).Any(c => !categorias.Contains(c))) return false;
            var esquemas = (f.DataSchemes ?? new string[0]).Concat(f.DataScheme != null ? new[] { f.DataScheme } : new string[0]).ToList();
            if (intent.Data == null) return esquemas.Count == 0;
            if (esquemas.Count == 0 || !esquemas.Contains(intent.Data.Scheme)) return false;
            var hosts = (f.DataHosts ?? new string[0]).Concat(f.DataHost != null ? new[] { f.DataHost } : new string[0]).ToList();
            if (hosts.Count > 0 && !hosts.Contains(intent.Data.Host)) return false;
            var caminho = intent.Data.Path ?? "";
            if (f.DataPath != null && caminho != f.DataPath) return false;
            if (f.DataPathPrefix != null && !caminho.StartsWith(f.DataPathPrefix)) return false;
            // Android's simple glob: ".*" any text, "." any character.
            if (f.DataPathPattern != null && !System.Text.RegularExpressions.Regex.IsMatch(caminho, "^" + f.DataPathPattern + "$")) return false;
            return true;
        }

        /// <summary>Every activity (the app's or another app's) that takes the intent.</summary>
        public static IReadOnlyList<ComponentName> Atendentes(Intent intent)
        {
            var lista = new List<ComponentName>();
            var doApp = AtividadeDoIntent(intent);
            if (doApp != null) lista.Add(new ComponentName(NomeDoPacote, doApp.FullName));
            if (intent.Component == null)
                lista.AddRange(AplicativosExternos.Where(a => (intent.Package == null || intent.Package == a.Pacote) && a.Atende(intent))
                    .Select(a => new ComponentName(a.Pacote, a.Pacote + "." + a.Nome)));
            return lista;
        }

        /// <summary>The activity that would take the intent, or null (Intent.ResolveActivity).</summary>
        public static ComponentName Resolver(Intent intent) => Atendentes(intent).FirstOrDefault();

        /// <summary>
        /// StartActivity(ForResult): an activity of the app is created, given the intent and run (OnCreate, OnStart,
        /// OnResume), the one below paused and stopped; an intent for another app shows a line. Runs on the UI loop.
        /// </summary>
        public static void IniciarAtividade(Context origem, Intent intent, int? requestCode)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            var tipo = AtividadeDoIntent(intent);
            if (tipo == null)
            {
                var externo = intent.Component == null
                    ? AplicativosExternos.FirstOrDefault(a => (intent.Package == null || intent.Package == a.Pacote) && a.Atende(intent))
                    : null;
                if (externo == null) throw new ActivityNotFoundException("No Activity found to handle " + intent);
                Mostrar($"[{externo.Nome}] " + Descrever(intent));
                // The other app is left at once (the user comes back): a result asked for comes back as Canceled.
                if (requestCode.HasValue && origem is Activity chamadora)
                    Post(() => { if (!chamadora.IsDestroyed) chamadora.EntregarResultado(requestCode.Value, Result.Canceled, null); });
                return;
            }
            var chamador = origem as Activity;
            var copia = new Intent(intent);
            Post(() => Abrir(tipo, copia, chamador, requestCode ?? -1));
        }

        static string Descrever(Intent intent)
        {
            var partes = new List<string>();
            switch (intent.Action)
            {
                case Intent.ActionView: partes.Add("abrir"); break;
                case Intent.ActionDial: partes.Add("discar"); break;
                case Intent.ActionCall: partes.Add("ligar"); break;
                case Intent.ActionSend: case Intent.ActionSendMultiple: partes.Add("enviar"); break;
                case Intent.ActionSendto: partes.Add("enviar para"); break;
                case Intent.ActionChooser: partes.Add("escolher app:"); break;
                default: partes.Add(intent.Action); break;
            }
            if (intent.Data != null) partes.Add(intent.Data.ToString());
            if (intent.Type != null) partes.Add("(" + intent.Type + ")");
            var extras = intent.Extras;
            if (extras != null)
            {
                var titulo = extras.GetString(Intent.ExtraTitle);
                if (titulo != null) partes.Add("\"" + titulo + "\"");
                var alvo = extras.GetParcelable(Intent.ExtraIntent) as Intent;
                if (alvo != null) partes.Add(Descrever(alvo));
                foreach (var chave in new[] { Intent.ExtraEmail, Intent.ExtraCc, Intent.ExtraSubject, Intent.ExtraText, Intent.ExtraStream })
                {
                    var valor = extras.ValorBruto(chave);
                    if (valor == null) continue;
                    var texto = valor is string[] lista ? string.Join(", ", lista) : valor.ToString();
                    partes.Add(chave.Substring(chave.LastIndexOf('.') + 1).ToLowerInvariant() + ": " + texto);
                }
            }
            return string.Join(" ", partes);
        }

        static void Abrir(Type tipo, Intent intent, Activity chamador, int requestCode)
        {
            var atributo = tipo.GetCustomAttribute<ActivityAttribute>();
            var flags = intent.Flags;
            var topo = AtividadeAtual;

            if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
            {
                foreach (var a in Atividades.Reverse()) Destruir(a);
                topo = null;
            }
            else if ((flags & ActivityFlags.ClearTop) != 0 && Atividades.LastOrDefault(a => a.GetType() == tipo && !a.IsFinishing) is Activity existente)
            {
                foreach (var a in Atividades.Reverse().TakeWhile(a => a != existente)) Destruir(a);
                if ((flags & ActivityFlags.SingleTop) != 0 || atributo?.LaunchMode == LaunchMode.SingleTop)
                {
                    existente.ExecutarReinicioSeParada();
                    existente.Intent = intent;
                    existente.EntregarNovaIntent(intent);
                    if (existente.Estado != "Resumed") existente.ExecutarRetomada();
                    return;
                }
                Destruir(existente);
                topo = AtividadeAtual;
            }
            else if (topo != null && topo.GetType() == tipo && ((flags & ActivityFlags.SingleTop) != 0 || atributo?.LaunchMode == LaunchMode.SingleTop))
            {
                topo.ExecutarPausa();
                topo.EntregarNovaIntent(intent);
                topo.ExecutarRetomada();
                return;
            }

            if (topo != null && topo.Estado == "Resumed") topo.ExecutarPausa();

            var nova = (Activity)Criar(tipo);
            nova.SemHistorico = atributo?.NoHistory == true || (flags & ActivityFlags.NoHistory) != 0;
            nova.Anexar(new ContextImpl { Dono = nova }, Aplicacao, intent, chamador, requestCode, atributo);
            lock (atividades) atividades.Add(nova);
            nova.ExecutarCriacao(null);
            if (!nova.IsFinishing)
            {
                nova.ExecutarInicio();
                nova.ExecutarRetomada();
            }

            if (topo != null && !topo.IsDestroyed)
            {
                if (topo.Estado == "Paused") topo.ExecutarParada();
                // An activity with no history leaves the stack once another one is over it.
                if (topo.SemHistorico && !topo.IsFinishing) topo.Finish();
            }
        }

        static void ExecutarReinicioSeParada(this Activity a)
        {
            if (a.Estado == "Stopped") a.ExecutarReinicio();
        }

        /// <summary>Takes an activity off the stack without giving a result (task cleared, no history, cleared top).</summary>
        static void Destruir(Activity a)
        {
            if (a.Estado == "Resumed") a.ExecutarPausa();
            if (a.Estado == "Paused" || a.Estado == "Started") a.ExecutarParada();
            lock (atividades) atividades.Remove(a);
            if (!a.IsDestroyed) a.ExecutarDestruicao();
        }

        /// <summary>
        /// Finish: takes the activity off the stack; if it was on top the one below comes back (OnRestart/OnStart,
        /// OnActivityResult with the result it had set when Finish was called, when it was started for a result,
        /// OnResume); then OnStop/OnDestroy.
        /// </summary>
        public static void Finalizar(Activity a)
        {
            bool estava;
            bool noTopo;
            lock (atividades)
            {
                estava = atividades.Contains(a);
                noTopo = estava && atividades.LastOrDefault() == a;
                atividades.Remove(a);
            }
            if (!estava) return;
            if (a.Estado == "Resumed") a.ExecutarPausa();

            var chamador = a.Chamador;
            if (chamador != null && a.CodigoDaRequisicao >= 0 && !chamador.IsDestroyed)
                chamador.EntregarResultado(a.CodigoDaRequisicao, a.ResultadoAoFinalizar.Codigo, a.ResultadoAoFinalizar.Dados);

            if (noTopo && AtividadeAtual is Activity abaixo && !abaixo.IsFinishing)
            {
                if (abaixo.Estado == "Stopped") abaixo.ExecutarReinicio();
                if (abaixo.Estado != "Resumed") abaixo.ExecutarRetomada();
            }

            if (a.Estado == "Paused" || a.Estado == "Started") a.ExecutarParada();
            if (!a.IsDestroyed) a.ExecutarDestruicao();
            if (Atividades.Count == 0) Mostrar("(o aplicativo foi fechado)");
        }

        /// <summary>The back key: cancels the dialog on top if there is one that can be cancelled, else the activity's OnBackPressed.</summary>
        public static void Voltar()
        {
            Post(() =>
            {
                var dialogo = DialogoAtual;
                if (dialogo is Android.Content.IDialogInterface d && !(dialogo is ICancelavel c && !c.Cancelavel))
                {
                    d.Cancel();
                    return;
                }
                // A popup menu or popup window on top closes with the back key too.
                if (dialogo is AndroidX.AppCompat.Widget.PopupMenu popup) popup.Dismiss();
                else if (dialogo is Android.Widget.PopupWindow janela) janela.Dismiss();
                else if (dialogo == null) AtividadeAtual?.OnBackPressed();
            });
        }

        /// <summary>A dialog that says whether the back key may cancel it (Dialog.SetCancelable).</summary>
        public interface ICancelavel
        {
            bool Cancelavel { get; }
        }

        #endregion

        #region Broadcasts

        internal static void RegistrarReceptor(BroadcastReceiver receptor, IntentFilter filtro)
        {
            lock (receptores) receptores.Add((receptor, filtro));
        }

        internal static bool RemoverReceptor(BroadcastReceiver receptor)
        {
            lock (receptores) return receptores.RemoveAll(r => r.Receptor == receptor) > 0;
        }

        /// <summary>
        /// Sends a broadcast on the UI loop: to the registered receivers whose filter takes it, to the app's receiver class
        /// named by the intent, and to the app's [BroadcastReceiver]s with an [IntentFilter] for its action.
        /// </summary>
        public static void EnviarTransmissao(Context origem, Intent intent)
        {
            var alvos = new List<BroadcastReceiver>();
            lock (receptores) alvos.AddRange(receptores.Where(r => r.Filtro.Atende(intent)).Select(r => r.Receptor));
            if (AssemblyDoApp != null)
            {
                var classes = TiposDe(AssemblyDoApp).Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract);
                foreach (var t in classes)
                {
                    var nomeada = intent.Component != null && (intent.Component.Tipo == t || intent.Component.ClassName == t.FullName);
                    var filtrada = intent.Component == null && intent.Action != null
                        && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action));
                    if (nomeada || filtrada) alvos.Add((BroadcastReceiver)Criar(t));
                }
            }
            var contexto = Aplicacao ?? origem;
            foreach (var r in alvos) Post(() => r.OnReceive(contexto, intent));
        }

        #endregion
    }
}
