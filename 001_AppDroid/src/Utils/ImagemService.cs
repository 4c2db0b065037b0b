/*
 * Loads an image from a string location into an ImageView with Glide through a fluent chain: Make,
 * then Carregar to store the location, then Em to start the load. The image is scaled with
 * fit-center and cached on disk using Glide's automatic strategy.
 */
using Android.Content;
using Android.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Core.Infraestrutura.Utils;
using System;

namespace App.Droid.Utils
{
    public class ImagemService
    {
        private readonly Context _context;
        private string _local;

        private ImagemService(Context context)
        {
            _context = context;
        }

        public static ImagemService Make(Context context) => new ImagemService(context);

        public ImagemService Carregar(string local)
        {
            _local = local;
            return this;
        }

        public void Em(ImageView imagemView)
        {
            try
            {
                Glide.With(_context)
                .Load(_local)
                .Apply(new RequestOptions().FitCenter())
                .Apply(RequestOptions.DiskCacheStrategyOf(DiskCacheStrategy.Automatic))
                .Into(imagemView);
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(new Exception("Falha ao carregar imagem", e));
            }
        }

    }
}
