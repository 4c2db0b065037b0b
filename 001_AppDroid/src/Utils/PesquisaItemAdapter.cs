/*
 * List adapter over PesquisaItem values. GetView reuses convertView or inflates ListItemPesquisa,
 * then sets the item's text and image. The list is kept by reference, so changes to it show once
 * the adapter is notified.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace App.Droid.Utils {

    public class PesquisaItemAdapter : BaseAdapter<PesquisaItem> {
        readonly Activity _context;
        readonly List<PesquisaItem> _itens;

        public PesquisaItemAdapter(Activity context, List<PesquisaItem> itens) {
            this._context = context;
            this._itens = itens;
        }

        /// <summary>
        /// The ID is simply the position, so IDs are not stable when items move.
        /// </summary>
        public override long GetItemId(int position) {
            return position;
        }

        public override PesquisaItem this[int position] {
            get {
                return _itens[position];
            }
        }

        public override int Count {
            get {
                return _itens.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            PesquisaItem item = _itens[position];
            View view = ReutilizarView(convertView);
            view.FindViewById<TextView>(Resource.Id.listItemPesquisaTexto).Text = item.Texto;
            view.FindViewById<ImageView>(Resource.Id.listItemPesquisaImagem).SetImageResource(item.ImagemResourceId);

            return view;
        }

        View ReutilizarView(View convertView) {
            // Inflating with a null parent drops the root's layout parameters from the XML.
            return convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.ListItemPesquisa, null);
        }
    }
}
