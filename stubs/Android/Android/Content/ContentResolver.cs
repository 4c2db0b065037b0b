// Stand-in for Android.Content.ContentResolver (Mono.Android): opens content and file URIs of the device.
using System.IO;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver() { }

        /// <summary>file:// URIs and the app's FileProvider content:// URIs name a file of the device.</summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(Android.Host.Dispositivo.ArquivoDaUri(uri));

        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(Android.Host.Dispositivo.ArquivoDaUri(uri));

        public string GetType(Android.Net.Uri uri)
        {
            switch (Path.GetExtension(Android.Host.Dispositivo.ArquivoDaUri(uri)).ToLowerInvariant())
            {
                case ".pdf": return "application/pdf";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".txt": return "text/plain";
                default: return null;
            }
        }
    }
}
