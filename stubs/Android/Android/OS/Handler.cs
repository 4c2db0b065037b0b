// Stand-in for Android.OS.Handler and Looper (Mono.Android): work posted on the device's UI loop (the main looper).
using System;
using System.Collections.Generic;
using Android.Host;
using Android.Runtime;
using Java.Lang;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        static readonly Looper principal = new Looper();

        Looper() { }

        public static Looper MainLooper => principal;

        /// <summary>The looper of the calling thread: the main looper on the UI thread, none elsewhere.</summary>
        public static Looper MyLooper() => Dispositivo.EhThreadDaUi ? principal : null;

        public bool IsCurrentThread => Dispositivo.EhThreadDaUi;

        /// <summary>
        /// Empty here: MyLooper still gives null off the UI thread, and a Handler built from it
        /// throws, where Android would make a looper for the thread.
        /// </summary>
        public static void Prepare() { }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Dictionary<IRunnable, Action> acoes = new Dictionary<IRunnable, Action>();

        public Handler() : this(Looper.MainLooper) { }
        public Handler(Looper looper) { Looper = looper ?? throw new RuntimeException("Can't create handler inside thread that has not called Looper.prepare()"); }
        protected Handler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Looper = Looper.MainLooper; }

        public Looper Looper { get; }

        Action AcaoDe(IRunnable r)
        {
            lock (acoes)
            {
                if (!acoes.TryGetValue(r, out var acao)) acoes[r] = acao = r.Run;
                return acao;
            }
        }

        public bool Post(Action action)
        {
            Dispositivo.PostDelayed(action, 0, this);
            return true;
        }

        public bool Post(IRunnable r)
        {
            Dispositivo.PostDelayed(AcaoDe(r), 0, this);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Dispositivo.PostDelayed(action, delayMillis, this);
            return true;
        }

        public bool PostDelayed(IRunnable r, long delayMillis)
        {
            Dispositivo.PostDelayed(AcaoDe(r), delayMillis, this);
            return true;
        }

        public void RemoveCallbacks(IRunnable r)
        {
            Action acao;
            lock (acoes) acoes.TryGetValue(r, out acao);
            if (acao != null) Dispositivo.Remover(this, acao);
        }

        public void RemoveCallbacks(Action action) => Dispositivo.Remover(this, action);

        /// <summary>With a null token removes everything this handler has queued.</summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token)
        {
            // A non-null token removes nothing here; on Android it removes the callbacks and
            // messages posted with that token.
            if (token == null) Dispositivo.Remover(this);
        }

        protected override void Dispose(bool disposing)
        {
            lock (acoes) acoes.Clear();
        }
    }
}
