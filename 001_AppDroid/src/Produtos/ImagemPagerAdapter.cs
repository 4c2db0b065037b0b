/*
 * Page adapter for the product image viewer: each page is an ImageViewTouch added to the
 * CustomViewPager, with the image loaded from the path given by ObterCaminhoDaImagemDoProduto. The
 * page view itself is the key object, so IsViewFromObject and DestroyItem work on it directly.
 * When the current page changes, SetPrimaryItem selects the matching dot in _imageIndicator and
 * resets the zoom of the page shown before, tracked in lastShown.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using App.Droid.Utils.Componentes;
using App.Droid.Utils;
using Core.Produtos;
using Core.Produtos.Imagens;

namespace App.Droid.Produtos
{
    public class ImagemPagerAdapter : PagerAdapter
    {

        DetalheImagens _detalheImagens;
        List<ImagemProduto> _items;
        LinearLayout _imageIndicator;
        CustomViewPager _pager;

        /// <summary>
        /// Index of the page shown last, starting at 0 for the first page; SetPrimaryItem uses it
        /// to reset that page's zoom when the page changes.
        /// </summary>
        int lastShown = 0;

        public ImagemPagerAdapter(
            DetalheImagens context,
            List<ImagemProduto> imagens,
            LinearLayout imageIndicator,
            CustomViewPager pager
        )
        {
            _detalheImagens = context;
            _items = imagens;
            _imageIndicator = imageIndicator;
            _pager = pager;
        }

        public override int Count
        {
            get
            {
                return _items.Count;
            }
        }

        /// <summary>
        /// Called for the current page; it clears every indicator dot before selecting the one at
        /// position, so only one dot stays selected.
        /// </summary>
        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
            base.SetPrimaryItem(container, position, obj);

            // Remover da seleção todos os indicadores de slide
            for (int i = 0; i < _imageIndicator.ChildCount; i++)
            {
                if (_imageIndicator.GetChildAt(i)! != null)
                {
                    _imageIndicator.GetChildAt(i).Selected = false;
                }
            }

            // Marcar como selecionado o indicador da página, com base na sua posição
            View selectedDot = _imageIndicator.GetChildAt(position);

            if (selectedDot! != null)
            {
                selectedDot.Selected = true;
            }

            // Reseta o zoom da ultima imagem exibida
            if (lastShown != position)
            {
                // The zoom is reset only when the pager child at lastShown is an ImageViewTouch;
                // lastShown is updated either way.
                if (_pager.GetChildAt(lastShown) as ImageViewTouch != null)
                {
                    var previousZoom = _pager.GetChildAt(lastShown) as ImageViewTouch;
                    previousZoom.ResetImageTouchView();
                }

                lastShown = position;
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            ImagemProduto imagem = _items[position];

            // The view gets the pager and the activity so touch and zoom handling can work with
            // them.
            ImageViewTouch imageViewTouch = new ImageViewTouch(container.Context, _pager, _detalheImagens);

            (container as CustomViewPager).AddView(imageViewTouch);

            string caminhoDaImagemDoProduto = ObterCaminhoDaImagemDoProduto.Executar(imagem);

            ImagemService.Make(_detalheImagens).Carregar(caminhoDaImagemDoProduto).Em(imageViewTouch);

            // The returned view is the page's key object, which IsViewFromObject compares by
            // reference.
            return imageViewTouch;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object obj)
        {
            return view == (obj as View);
        }

        public override void DestroyItem(ViewGroup container, int p1, Java.Lang.Object obj)
        {
            (container as CustomViewPager).RemoveView(obj as View);
        }

    }
}
