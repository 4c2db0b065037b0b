// Stand-in for Android.Util.Log (Mono.Android): logcat lines written to standard error.
using System;
using Android.Runtime;

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7
    }

    public static class Log
    {
        static int Escrever(LogPriority prioridade, string tag, string msg)
        {
            var linha = $"{DateTime.Now:MM-dd HH:mm:ss.fff} {prioridade.ToString()[0]}/{tag}: {msg}";
            Console.Error.WriteLine(linha);
            // Returns the length in characters of the whole line, timestamp included, rather than
            // the byte count that logcat reports as written.
            return linha.Length;
        }

        public static int Verbose(string tag, string msg) => Escrever(LogPriority.Verbose, tag, msg);
        public static int Debug(string tag, string msg) => Escrever(LogPriority.Debug, tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Escrever(LogPriority.Debug, tag, string.Format(format, args));
        public static int Info(string tag, string msg) => Escrever(LogPriority.Info, tag, msg);
        public static int Info(string tag, string format, params object[] args) => Escrever(LogPriority.Info, tag, string.Format(format, args));
        public static int Warn(string tag, string msg) => Escrever(LogPriority.Warn, tag, msg);
        public static int Warn(string tag, string format, params object[] args) => Escrever(LogPriority.Warn, tag, string.Format(format, args));
        public static int Error(string tag, string msg) => Escrever(LogPriority.Error, tag, msg);
        public static int Error(string tag, string format, params object[] args) => Escrever(LogPriority.Error, tag, string.Format(format, args));
        public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Escrever(LogPriority.Error, tag, msg + "\n" + tr);
        public static int Error(string tag, string msg, Java.Lang.Throwable tr) => Escrever(LogPriority.Error, tag, msg + "\n" + tr);
        public static int WriteLine([GeneratedEnum] LogPriority priority, string tag, string msg) => Escrever(priority, tag, msg);
    }
}
