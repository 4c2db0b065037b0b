/*
 * Shares a product image through the Android share sheet. The whole job runs on a thread-pool
 * task. It resolves the image's local path, checks that the file exists, turns it into a content
 * URI through this app's FileProvider authority, and starts a chooser for apps that accept images.
 * Each failed step throws with a message naming the product, and the exception reaches the caller
 * through the awaited task.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Core.Produtos;
using Core.Produtos.Imagens;
using Core.Infraestrutura;
using System;
using System.Threading.Tasks;
using Java.IO;
using Java.Lang;

namespace App.Droid.Utils
{
    public static class ShareService
    {
        public static async Task ShareImagemProdutoAsync(Activity activity, ImagemProduto imagem)
        {
            await Task.Run(async () =>
            {
                string caminhoDaImagemDoProduto = await ObterCaminhoDaImagemDoProduto.ExecutarAsync(imagem);

                // A null path means no stored image was found for this product.
                if (caminhoDaImagemDoProduto == null)
                {
                    throw new FileNotFoundException($"A imagem do produto {imagem.ProdutoID} não foi encontrada.");
                }

                var fileDaImagem = new Java.IO.File(caminhoDaImagemDoProduto);

                if (!fileDaImagem.Exists())
                {
                    throw new FileNotFoundException($"Arquivo de imagem {fileDaImagem.Name} do produto {imagem.ProdutoID} não encontrada");
                }

                Android.Net.Uri imageUri;

                try
                {
                    // FileProvider issues URIs only for files under the paths it is configured to
                    // share and throws IllegalArgumentException otherwise; that is rethrown as
                    // ArgumentException with the original as the inner exception.
                    imageUri = FileProvider.GetUriForFile(activity, activity.Resources.GetString(Resource.String.quality_app_authorities), fileDaImagem);
                }
                catch (IllegalArgumentException e)
                {
                    throw new ArgumentException($"Arquivo da imagem do produto deve ser compartilhavel pelo FileProvider.", nameof(ImagemProduto), e);
                }

            // make the overall intent
            var intent = ShareCompat.IntentBuilder.From(activity)
                    .SetChooserTitle("Compartilhar imagem do produto")
                    .SetType("image/*")
                    .SetStream(imageUri)
                    .CreateChooserIntent()
                    .AddFlags(ActivityFlags.GrantReadUriPermission);

                // The read-permission flag lets the chosen app read the content URI. Starting an
                // intent that no activity can handle would fail, so that case is checked first.
                if (intent.ResolveActivity(activity.PackageManager) == null)
                {
                    throw new InvalidOperationException("O dispositivo deve possuir um aplicativo que receba a imagem para compartilhar.");
                }

                activity.StartActivity(intent);
            });
        }
    }

}
