// Stand-in for Android.Content.ClipboardManager and ClipData (Mono.Android): the device's clipboard.
using System;

namespace Android.Content
{
    public class ClipboardManager : Java.Lang.Object
    {
        internal static ClipboardManager Padrao { get; } = new ClipboardManager();

        ClipData clip;

        ClipboardManager() { }

        public event EventHandler PrimaryClipChanged;

        public ClipData PrimaryClip
        {
            get => clip;
            set
            {
                clip = value;
                Android.Host.Dispositivo.Mostrar("Copiado para a área de transferência: " + value?.GetItemAt(0)?.Text);
                PrimaryClipChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool HasPrimaryClip => clip != null;

        public void ClearPrimaryClip() => clip = null;
    }

    public class ClipData : Java.Lang.Object
    {
        readonly Item item;

        /// <summary>
        /// The mimeTypes are dropped in this stub, while Android keeps them in the clip's
        /// Description.
        /// </summary>
        public ClipData(string label, string[] mimeTypes, Item item)
        {
            Label = label;
            this.item = item;
        }

        public string Label { get; }
        public int ItemCount => item == null ? 0 : 1;
        public Item GetItemAt(int index) => index == 0 ? item : throw new IndexOutOfRangeException();

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new[] { "text/plain" }, new Item(text));
        public static ClipData NewPlainText(Java.Lang.ICharSequence label, Java.Lang.ICharSequence text) => NewPlainText(label?.ToString(), text?.ToString());

        public class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }
            public string Text { get; }
            public string CoerceToText(Context context) => Text;
        }
    }
}
