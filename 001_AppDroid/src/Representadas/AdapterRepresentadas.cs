/*
 * List adapter for represented companies. The ListagemAdapter base gets the row layout from
 * BuscarLayout, builds a holder with CreateViewHolder and calls FormatarView to fill each row from
 * a Representada. Each row shows the logo decoded from Base64, or the app icon when decoding gives
 * null, followed by the trade name and the legal name.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using App.Droid.Utils;
using Core.Representadas;

namespace App.Droid.Representadas
{
    public class AdapterRepresentadas : ListagemAdapter<Representada>
    {
        public AdapterRepresentadas(Activity context, List<Representada> items) : base(context, items)
        {
        }

        protected override int BuscarLayout()
        {
            return Resource.Layout.RepresentadasLinha;
        }

        protected override ListagemAdapterViewHolder CreateViewHolder(View view)
        {
            return new RepresentadaViewHolder
            {
                logo = view.FindViewById<ImageView>(Resource.Id.textRepresentadasLogo),
                nomeFantasia = view.FindViewById<TextView>(Resource.Id.textRepresentadasNomeFantasia),
                razaoSocial = view.FindViewById<TextView>(Resource.Id.textRepresentadasRazaoSocial)
            };
        }

        protected override void FormatarView(int position, View view, Representada item)
        {
            var representada = item;
            // The cast expects view.Tag to hold the RepresentadaViewHolder made by
            // CreateViewHolder.
            var holder = (RepresentadaViewHolder)view.Tag;

            // The logo is decoded at the size set in the ImageView's layout params, passed as
            // height then width. This happens on every bind, because no bitmap is cached.
            var logoHeightPx = holder.logo.LayoutParameters.Height;
            var logoWidthPx = holder.logo.LayoutParameters.Width;
            var bitmap = ImageUtils.ConverterBase64ToBitmap(representada.LogomarcaBase64, logoHeightPx, logoWidthPx);
            // A null bitmap falls back to the app icon. Setting an image in both branches stops a
            // reused row from showing the previous item's logo.
            if (bitmap == null)
            {
                holder.logo.SetImageResource(Resource.Drawable.IconeApp);
            }
            else
            {
                holder.logo.SetImageBitmap(bitmap);
            }

            holder.nomeFantasia.Text = representada.NomeFantasia;
            holder.razaoSocial.Text = representada.RazaoSocial;
        }
    }

    /// <summary>
    /// Caches the three row views so each bind skips the FindViewById lookups.
    /// </summary>
    class RepresentadaViewHolder : ListagemAdapterViewHolder
    {
        public ImageView logo;
        public TextView nomeFantasia;
        public TextView razaoSocial;
    }
}
