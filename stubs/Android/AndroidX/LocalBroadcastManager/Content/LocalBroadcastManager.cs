// Stand-in for AndroidX.LocalBroadcastManager.Content.LocalBroadcastManager (androidx.localbroadcastmanager): broadcasts
// inside the app; a sent intent reaches, on the UI loop, each receiver registered here with a matching filter.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace AndroidX.LocalBroadcastManager.Content
{
    public sealed class LocalBroadcastManager : Java.Lang.Object
    {
        static LocalBroadcastManager instancia;
        static readonly object trava = new object();

        readonly Context contexto;
        readonly List<(BroadcastReceiver Receptor, IntentFilter Filtro)> receptores = new List<(BroadcastReceiver, IntentFilter)>();

        LocalBroadcastManager(Context contexto) { this.contexto = contexto; }

        public static LocalBroadcastManager GetInstance(Context context)
        {
            lock (trava) return instancia ??= new LocalBroadcastManager(context.ApplicationContext ?? context);
        }

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (trava) receptores.Add((receiver, filter));
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (trava) receptores.RemoveAll(r => r.Receptor == receiver);
        }

        public bool SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> alvos;
            lock (trava) alvos = receptores.Where(r => r.Filtro.Atende(intent)).Select(r => r.Receptor).Distinct().ToList();
            if (alvos.Count == 0) return false;
            Android.Host.Dispositivo.Post(() =>
            {
                foreach (var receptor in alvos) receptor.OnReceive(contexto, intent);
            });
            return true;
        }

        /// <summary>
        /// Delivers only this intent, on the calling thread; the library's version also runs every
        /// broadcast still queued by SendBroadcast before it returns, while here those stay posted
        /// to the UI loop.
        /// </summary>
        public void SendBroadcastSync(Intent intent)
        {
            List<BroadcastReceiver> alvos;
            lock (trava) alvos = receptores.Where(r => r.Filtro.Atende(intent)).Select(r => r.Receptor).Distinct().ToList();
            foreach (var receptor in alvos) receptor.OnReceive(contexto, intent);
        }
    }
}
