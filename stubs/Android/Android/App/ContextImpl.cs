// Stand-in for android.app.ContextImpl (the context behind Application and every Activity): resources, the data
// folder (files, cache, databases, shared_prefs), system services, and starting activities and broadcasts on the device.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;

namespace Android.App
{
    internal sealed class ContextImpl : Context
    {
        static Resources recursos;
        static PackageManager gerenciadorDePacotes;
        static readonly ContentResolver resolvedor = new ContentResolver();
        readonly Dictionary<string, Java.Lang.Object> servicos = new Dictionary<string, Java.Lang.Object>();
        Resources.Theme tema;

        internal ContextImpl() { }

        /// <summary>The context that owns this one (the Application or Activity), for services bound to it.</summary>
        internal Context Dono { get; set; }

        public override Resources Resources => recursos ??= new Resources(Dispositivo.Aplicacao);
        public override Context ApplicationContext => Dispositivo.Aplicacao;
        public override string PackageName => Dispositivo.NomeDoPacote;
        public override ContentResolver ContentResolver => resolvedor;
        public override PackageManager PackageManager => gerenciadorDePacotes ??= new PackageManager();

        public override Resources.Theme Theme
        {
            get
            {
                if (tema == null)
                {
                    tema = Resources.NewTheme();
                    if (Dispositivo.TemaDoApp != 0) tema.ApplyStyle(Dispositivo.TemaDoApp, true);
                }
                return tema;
            }
        }

        public override void SetTheme(int resid) => Theme.ApplyStyle(resid, true);

        static string Pasta(params string[] partes)
        {
            var dados = Dispositivo.PastaDeDados ?? throw new InvalidOperationException("O dispositivo não tem pasta de dados (Dispositivo.PastaDeDados).");
            var pasta = Path.Combine(dados, Path.Combine(partes));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        public override Java.IO.File FilesDir => new Java.IO.File(Pasta("files"));
        public override Java.IO.File CacheDir => new Java.IO.File(Pasta("cache"));
        public override Java.IO.File GetExternalFilesDir(string type)
            => new Java.IO.File(type == null ? Pasta("external", "files") : Pasta("external", "files", type));
        public override Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(Pasta("databases"), name));

        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
            => SharedPreferencesImpl.Do(Path.Combine(Pasta("shared_prefs"), name + ".xml"));

        public override Java.Lang.Object GetSystemService(string name)
        {
            lock (servicos)
            {
                if (servicos.TryGetValue(name, out var servico)) return servico;
                servico = ServicosDoSistema.Criar(name, Dono ?? this);
                if (servico != null) servicos[name] = servico;
                return servico;
            }
        }

        public override void StartActivity(Intent intent) => StartActivity(intent, null);

        public override void StartActivity(Intent intent, Bundle options)
        {
            // Outside an activity Android (9+) needs NEW_TASK.
            if (!(Dono is Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            Dispositivo.IniciarAtividade(Dono ?? this, intent, null);
        }

        public override void SendBroadcast(Intent intent) => Dispositivo.EnviarTransmissao(Dono ?? this, intent);

        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Dispositivo.RegistrarReceptor(receiver, filter);
            // This always returns null here. Android returns the current sticky broadcast that
            // matches the filter, if there is one, such as the battery status.
            return null;
        }

        /// <summary>
        /// The flags are ignored here. On Android 14, an app targeting it must pass an exported or
        /// not-exported flag for most receivers, or the call throws.
        /// </summary>
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags)
            => RegisterReceiver(receiver, filter);

        public override void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (!Dispositivo.RemoverReceptor(receiver))
                throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        public override Permission CheckSelfPermission(string permission)
            => Dispositivo.PermissoesNegadas.Contains(permission) ? Permission.Denied : Permission.Granted;

        public override ComponentName StartService(Intent service)
        {
            // No service is created or started here; the intent is only passed to
            // Dispositivo.Mostrar and its component is returned. Android would run the service's
            // OnCreate and OnStartCommand.
            Dispositivo.Mostrar("Serviço iniciado: " + service);
            return service.Component;
        }
    }
}
