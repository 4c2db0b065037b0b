/*
 * Shows a product's images in a swipeable pager, with a row of dot indicators and panels to leave
 * or to share the current image. OnCreate reads the product id from the "ProdutoID" extra and
 * loads that product's images. It then adds one indicator view per image and hands the image list,
 * the indicator container and the pager to ImagemPagerAdapter. The share handler uses the pager's
 * current position as an index into the same list, so pages and list entries must stay in the same
 * order. Apresentar starts this screen with the product id extra it needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Produtos;
using Core;
using Core.Produtos.Imagens;

namespace App.Droid.Produtos
{
    [Android.App.Activity(Label = "Imagens do Produto", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation)]
    public class DetalheImagens : Android.App.Activity
    {
        /// <summary>
        /// Holds one indicator ImageView per image; it is filled in OnCreate and passed to the
        /// pager adapter.
        /// </summary>
        private LinearLayout _imageIndicator;
        private List<ImagemProduto> _imagens;
        private CustomViewPager _pager;
        private Produto _produto;

        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.detalhe_imagens);

            // When the session check fails, setup stops here and no product, images or handlers
            // are loaded.
            if (!this.VerificarSessao())
            {
                return;
            }

            // The product and images are loaded only after the session check passes.
            _produto = MobileBD.bd.GetItem<Produto>(Intent.GetIntExtra("ProdutoID", 0));
            _imagens = ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID).BuscarImagens(_produto.ID, false)
                                                  .ToList();

            var painelSair = FindViewById<LinearLayout>(Resource.Id.painel_sair);
            // Removing the handler before adding it keeps exactly one subscription, even if this
            // code runs again on the same view.
            painelSair.Click -= BotaoSairClicado;
            painelSair.Click += BotaoSairClicado;

            var painelCompartilhar = FindViewById<LinearLayout>(Resource.Id.painel_compartilhar);
            painelCompartilhar.Click -= PainelCompartilharClicado;
            painelCompartilhar.Click += PainelCompartilharClicado;

            int imagesCount = _imagens.Count();
            _imageIndicator = FindViewById<LinearLayout>(Resource.Id.image_indicator_container);
            for (int i = 0; i < imagesCount; i++)
            {
                ImageView imageView = new(this);
                // Every indicator starts with the not-selected drawable.
                imageView.SetImageDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.indicator_not_selected));
                _imageIndicator.AddView(imageView);
                // The height is set after AddView because a fresh view has no LayoutParameters
                // until its container assigns them; for example, a 40 px container gives 20 px
                // dots.
                imageView.LayoutParameters.Height = _imageIndicator.LayoutParameters.Height / 2;
            }

            _pager = FindViewById<CustomViewPager>(Resource.Id.pgr_imagens);
            // Keeps up to five pages on each side of the current one alive instead of rebuilding
            // them while swiping.
            _pager.OffscreenPageLimit = 5;
            _pager.Adapter            = new ImagemPagerAdapter(this, _imagens, _imageIndicator, _pager);
            // Opens on the first image without a scroll animation.
            _pager.SetCurrentItem(0, false);
        }

        private async void PainelCompartilharClicado(object sender, EventArgs e)
        {
            // Shares the image at the pager's current position. The list has no images if the
            // product has none, so that case is skipped.
            if (_imagens.Count == 0)
            {
                return;
            }
            await ShareService.ShareImagemProdutoAsync(this, _imagens[_pager.CurrentItem]);
        }

        private void BotaoSairClicado(object sender, EventArgs e)
        {
            // Reports Ok to the caller before closing.
            SetResult(Android.App.Result.Ok);
            Finish();
        }

        /// <summary>
        /// Entry point that sets the "ProdutoID" extra read back in OnCreate.
        /// </summary>
        public static void Apresentar(AppCompatActivity activity, int produtoId)
        {
            var i = new Intent(activity, typeof(DetalheImagens));
            i.PutExtra("ProdutoID", produtoId);
            activity.StartActivity(i);
        }
    }
} 
