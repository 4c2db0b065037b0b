// Helper of the AndroidX stand-in: finds a class named in XML (fragment / behavior names, Java or C# spelling).
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace AndroidX.Fragment.App
{
    internal static class Tipos
    {
        static readonly ConcurrentDictionary<string, Type> achados = new ConcurrentDictionary<string, Type>();

        /// <summary>androidx.x.Y -> AndroidX.X.Y, com.google.android.x.Y -> Google.Android.X.Y, Outer$Inner -> Outer+Inner, any case.</summary>
        public static Type Achar(string nome)
        {
            if (string.IsNullOrEmpty(nome)) return null;
            return achados.GetOrAdd(nome, n =>
            {
                var cs = n.Replace('$', '+');
                var candidatos = new[] { cs, cs.StartsWith("com.") || cs.StartsWith("org.") ? cs.Substring(4) : null }.Where(c => c != null);
                foreach (var c in candidatos)
                    foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type t;
                        try { t = a.GetType(c, false, true); }
                        catch (Exception) { continue; }
                        if (t != null) return t;
                    }
                return null;
            });
        }
    }
}
