// Stand-in for Bumptech.Glide (Glide): With(context).Load(source).Apply(options).Into(imageView) puts the image in the
// view: a drawable resource or local file at once, an http(s) address after it is downloaded (on the UI loop).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Bumptech.Glide.Request;

namespace Bumptech.Glide
{
    public class Glide : Java.Lang.Object
    {
        Glide() { }

        public static RequestManager With(Context context) => new RequestManager(context);
        public static RequestManager With(Android.Views.View view) => new RequestManager(view.Context);
    }

    public class RequestManager : Java.Lang.Object
    {
        readonly Context contexto;

        internal RequestManager(Context contexto) { this.contexto = contexto; }

        public RequestBuilder AsGif() => new RequestBuilder(contexto, true);
        public RequestBuilder AsBitmap() => new RequestBuilder(contexto, false);
        public RequestBuilder AsDrawable() => new RequestBuilder(contexto, false);
        public RequestBuilder Load(string model) => AsDrawable().Load(model);
        public RequestBuilder Load(int resourceId) => AsDrawable().Load(resourceId);
        public RequestBuilder Load(Android.Net.Uri uri) => AsDrawable().Load(uri);
        public RequestBuilder Load(Java.IO.File file) => AsDrawable().Load(file);
        public void Clear(ImageView view) => view.SetImageDrawable(null);
    }

    public class RequestBuilder : Java.Lang.Object
    {
        static readonly HttpClient Http = new HttpClient();

        readonly Context contexto;
        string endereco;
        int recurso;
        RequestOptions opcoes = new RequestOptions();

        internal RequestBuilder(Context contexto, bool gif)
        {
            this.contexto = contexto;
            EhGif = gif;
        }

        internal bool EhGif { get; }

        public RequestBuilder Load(string model) { endereco = model; recurso = 0; return this; }
        public RequestBuilder Load(int resourceId) { recurso = resourceId; endereco = null; return this; }
        public RequestBuilder Load(Android.Net.Uri uri) => Load(uri?.Scheme == "file" ? uri.Path : uri?.ToString());
        public RequestBuilder Load(Java.IO.File file) => Load(file?.AbsolutePath);

        public RequestBuilder Apply(RequestOptions options)
        {
            opcoes = opcoes.Juntar(options);
            return this;
        }

        public RequestBuilder Placeholder(int resourceId) => Apply(new RequestOptions().Placeholder(resourceId));
        public RequestBuilder Error(int resourceId) => Apply(new RequestOptions().Error(resourceId));

        /// <summary>
        /// An earlier request for the same view is not cancelled as real Glide does, so two
        /// downloads into one view post their images in the order they finish and a slow old one
        /// can replace a newer image.
        /// </summary>
        public void Into(ImageView view)
        {
            if (opcoes.PlaceholderId != 0) view.SetImageResource(opcoes.PlaceholderId);
            if (recurso != 0)
            {
                view.SetImageResource(recurso);
                return;
            }
            if (string.IsNullOrEmpty(endereco))
            {
                Falhar(view);
                return;
            }
            if (endereco.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || endereco.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var destino = endereco;
                Android.Host.Dispositivo.IniciarOperacao();
                Task.Run(async () =>
                {
                    try
                    {
                        // Each call downloads the bytes again and decodes them at full size, and a
                        // GIF is shown as a still bitmap; real Glide caches in memory and on disk,
                        // downsamples to the view and animates GIFs.
                        var dados = await Http.GetByteArrayAsync(destino).ConfigureAwait(false);
                        Android.Host.Dispositivo.Post(() => view.SetImageBitmap(BitmapFactory.DecodeByteArray(dados, 0, dados.Length)));
                    }
                    catch (Exception)
                    {
                        Android.Host.Dispositivo.Post(() => Falhar(view));
                    }
                    finally
                    {
                        Android.Host.Dispositivo.ConcluirOperacao();
                    }
                });
                return;
            }
            var caminho = endereco.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(endereco).LocalPath : endereco;
            if (File.Exists(caminho)) view.SetImageBitmap(BitmapFactory.DecodeFile(caminho));
            else Falhar(view);
        }

        void Falhar(ImageView view)
        {
            if (opcoes.ErrorId != 0) view.SetImageResource(opcoes.ErrorId);
            else if (opcoes.PlaceholderId == 0) view.SetImageDrawable(null);
        }
    }
}
