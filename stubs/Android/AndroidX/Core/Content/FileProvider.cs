// Stand-in for AndroidX.Core.Content.FileProvider (androidx.core): a content:// address under the provider's authority
// for a file of the app, as other apps receive it.
using System;
using Android.Content;

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var caminho = file.AbsolutePath;
            var dados = Android.Host.Dispositivo.PastaDeDados;
            string relativo = !string.IsNullOrEmpty(dados) && caminho.StartsWith(System.IO.Path.GetFullPath(dados), StringComparison.Ordinal)
                ? "files/" + System.IO.Path.GetRelativePath(System.IO.Path.GetFullPath(dados), caminho).Replace('\\', '/')
                : "root" + caminho.Replace('\\', '/');
            var partes = Array.ConvertAll(relativo.Split('/'), Android.Net.Uri.Encode);
            var uri = Android.Net.Uri.Parse("content://" + authority + "/" + string.Join("/", partes));
            Android.Host.Dispositivo.RegistrarUriDeArquivo(uri, caminho);
            return uri;
        }
    }
}
