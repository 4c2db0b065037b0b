// Stand-in for Java.Lang.Thread (Mono.Android): the thread running the code and the process-wide uncaught exception handler.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Thread : Object, IRunnable
    {
        [ThreadStatic] static Thread atual;

        readonly IRunnable alvo;

        public Thread() { Name = System.Threading.Thread.CurrentThread.Name ?? "Thread-" + Handle; }
        public Thread(IRunnable runnable) : this() { alvo = runnable; }
        public Thread(Action acao) : this(new Runnable(acao)) { }

        public interface IUncaughtExceptionHandler : IJavaObject
        {
            void UncaughtException(Thread t, Throwable e);
        }

        /// <summary>Android's own handler ends the app; here it writes the crash on the device's screen.</summary>
        sealed class HandlerPadrao : Object, IUncaughtExceptionHandler
        {
            public void UncaughtException(Thread t, Throwable e)
                => Android.Host.Dispositivo.Mostrar($"O aplicativo parou ({t.Name}): {e.GetType().FullName}: {e.Message}");
        }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; } = new HandlerPadrao();

        public static Thread CurrentThread() => atual ??= new Thread();

        public string Name { get; set; }

        public virtual void Run() => alvo?.Run();

        /// <summary>
        /// Calling Start twice starts a second thread here, whereas Java throws
        /// IllegalThreadStateException; an exception thrown by Run never reaches
        /// DefaultUncaughtExceptionHandler as it would in Java.
        /// </summary>
        public void Start()
        {
            var thread = new System.Threading.Thread(() =>
            {
                atual = this;
                Run();
            }) { IsBackground = true, Name = Name };
            thread.Start();
        }

        public static void Sleep(long millis) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
    }
}
