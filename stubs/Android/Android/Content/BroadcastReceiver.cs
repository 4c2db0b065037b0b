// Stand-in for Android.Content.BroadcastReceiver and IntentFilter (Mono.Android): receivers the device hands broadcasts to.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract void OnReceive(Context context, Intent intent);

        /// <summary>
        /// This is always false in this stub, whereas Android gives true while the receiver is
        /// handling an ordered broadcast.
        /// </summary>
        public bool IsOrderedBroadcast => false;
        public int ResultCode { get; set; }
        public string ResultData { get; set; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> acoes = new List<string>();
        readonly List<string> categorias = new List<string>();

        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public IntentFilter(IntentFilter o) { acoes.AddRange(o.acoes); categorias.AddRange(o.categorias); Priority = o.Priority; }

        public int Priority { get; set; }
        public int CountActions() => acoes.Count;
        public string GetAction(int index) => acoes[index];
        public void AddAction(string action) { if (!acoes.Contains(action)) acoes.Add(action); }
        public bool HasAction(string action) => acoes.Contains(action);
        public bool MatchAction(string action) => acoes.Contains(action);
        public void AddCategory(string category) { if (!categorias.Contains(category)) categorias.Add(category); }
        public bool HasCategory(string category) => categorias.Contains(category);

        /// <summary>Whether an intent is one this filter takes (its action, and all its categories).</summary>
        public bool Atende(Intent intent)
            => intent.Action != null && acoes.Contains(intent.Action) && (intent.Categories ?? new string[0]).All(categorias.Contains);
    }
}
