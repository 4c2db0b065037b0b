// Stand-in for Firebase.Analytics.FirebaseAnalytics (Firebase): the app's analytics kept on the device (user id, user
// properties, logged events while collection is on); nothing is sent anywhere.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static FirebaseAnalytics instancia;
        static readonly object trava = new object();

        readonly Dictionary<string, string> propriedades = new Dictionary<string, string>();
        readonly List<(string Nome, Bundle Parametros)> eventos = new List<(string, Bundle)>();
        bool coletando = true;

        FirebaseAnalytics() { }

        /// <summary>
        /// The context is ignored here.
        /// </summary>
        public static FirebaseAnalytics GetInstance(Context context)
        {
            lock (trava) return instancia ??= new FirebaseAnalytics();
        }

        public string UserId { get; private set; }
        public IReadOnlyDictionary<string, string> Propriedades { get { lock (trava) return new Dictionary<string, string>(propriedades); } }
        public IReadOnlyList<(string Nome, Bundle Parametros)> Eventos { get { lock (trava) return eventos.ToArray(); } }

        public void SetAnalyticsCollectionEnabled(bool enabled) { lock (trava) coletando = enabled; }

        public void SetUserId(string id) { lock (trava) UserId = id; }

        public void SetUserProperty(string name, string value)
        {
            lock (trava)
            {
                if (value == null) propriedades.Remove(name);
                else propriedades[name] = value;
            }
        }

        /// <summary>
        /// Event names and parameters are not checked here, whereas Firebase drops events with
        /// invalid or reserved names.
        /// </summary>
        public void LogEvent(string name, Bundle @params)
        {
            lock (trava) if (coletando) eventos.Add((name, @params == null ? null : new Bundle(@params)));
        }

        public void ResetAnalyticsData()
        {
            lock (trava)
            {
                UserId = null;
                propriedades.Clear();
                eventos.Clear();
            }
        }
    }
}
