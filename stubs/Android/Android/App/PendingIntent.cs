// Stand-in for Android.App.PendingIntent (Mono.Android): an intent to start or broadcast later (from a notification or
// an alarm). The same kind, request code and intent give the same PendingIntent, as on Android (UpdateCurrent
// replaces its extras, CancelCurrent makes a new one, NoCreate only finds).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Runtime;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        NoCreate = 0x20000000,
        CancelCurrent = 0x10000000,
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
        Mutable = 0x2000000
    }

    public sealed class PendingIntent : Java.Lang.Object, Android.OS.IParcelable
    {
        enum Tipo { Atividade, Transmissao, Servico }

        static readonly Dictionary<string, PendingIntent> existentes = new Dictionary<string, PendingIntent>();

        readonly Tipo tipo;
        readonly string chave;
        readonly Context contexto;

        PendingIntent(Tipo tipo, string chave, Context contexto, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            this.tipo = tipo;
            this.chave = chave;
            this.contexto = contexto;
            RequestCode = requestCode;
            Intent = intent;
            Flags = flags;
        }

        public int RequestCode { get; }
        public Intent Intent { get; private set; }
        public PendingIntentFlags Flags { get; }
        public string CreatorPackage => Dispositivo.NomeDoPacote;
        public bool Cancelado { get; private set; }

        // Intent.filterEquals: action, data, type, package, component and categories (not the extras).
        static string ChaveDe(Tipo tipo, int requestCode, Intent i)
            => string.Join("|", tipo, requestCode, i.Action, i.Data, i.Type, i.Package, i.Component?.FlattenToString(),
                string.Join(",", i.Categories ?? new string[0]));

        static PendingIntent Obter(Tipo tipo, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var chave = ChaveDe(tipo, requestCode, intent);
            lock (existentes)
            {
                existentes.TryGetValue(chave, out var existente);
                // This stub has no Immutable or Mutable check, unlike Android, which throws
                // IllegalArgumentException for apps targeting API 31 or higher when neither flag
                // is given.
                if ((flags & PendingIntentFlags.NoCreate) != 0) return existente;
                if (existente != null && (flags & PendingIntentFlags.CancelCurrent) == 0)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0) existente.Intent = new Intent(intent);
                    return existente;
                }
                existente?.Cancel();
                var novo = new PendingIntent(tipo, chave, context, requestCode, new Intent(intent), flags);
                existentes[chave] = novo;
                return novo;
            }
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
            => Obter(Tipo.Atividade, context, requestCode, intent, flags);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
            => Obter(Tipo.Transmissao, context, requestCode, intent, flags);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
            => Obter(Tipo.Servico, context, requestCode, intent, flags);

        /// <summary>Performs it: starts the activity (in a new task), sends the broadcast or starts the service.</summary>
        public void Send()
        {
            if (Cancelado) throw new CanceledException("PendingIntent cancelado");
            var intent = new Intent(Intent);
            switch (tipo)
            {
                case Tipo.Atividade:
                    Dispositivo.IniciarAtividade(Dispositivo.Aplicacao ?? contexto, intent.AddFlags(ActivityFlags.NewTask), null);
                    break;
                case Tipo.Transmissao:
                    Dispositivo.EnviarTransmissao(contexto, intent);
                    break;
                default:
                    (Dispositivo.Aplicacao ?? contexto).StartService(intent);
                    break;
            }
            if ((Flags & PendingIntentFlags.OneShot) != 0) Cancel();
        }

        public void Cancel()
        {
            Cancelado = true;
            lock (existentes)
                if (existentes.TryGetValue(chave, out var atual) && atual == this) existentes.Remove(chave);
        }

        public override bool Equals(object obj) => obj is PendingIntent p && p.chave == chave;
        public override int GetHashCode() => chave.GetHashCode();

        public class CanceledException : Android.Util.AndroidException
        {
            public CanceledException() { }
            public CanceledException(string name) : base(name) { }
        }
    }
}
