/*
 * Shows the Representada records as a list, using the generic ListagemActivity base. The overrides
 * here supply that base with a controller built on an AndroidDeviceContext for this Activity, an
 * adapter over the items and a layout value. Tapping an item opens ListagemDeProduto for that
 * record, and the add and edit hooks do nothing. Apresentar is the static entry point that opens
 * this list.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using App.Droid.Produtos;
using App.Droid.Utils;

using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Produtos;
using Core.Representadas;

namespace App.Droid.Representadas
{
    [Activity(
     Label = "Representadas e Produtos",
     ConfigurationChanges =
         Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation)]
    public class ListagemRepresentadas : ListagemActivity<Core.Representadas.Representada>
    {
        /// <summary>
        /// Starts this Activity from any Context with no transition animation. When the caller
        /// already is a ListagemRepresentadas it returns at once, so a second copy is not stacked
        /// on top of itself.
        /// </summary>
        public static void Apresentar(Context context)
        {
            if (typeof(ListagemRepresentadas).IsEquivalentTo(context.GetType()))
            {
                return;
            }
            var i = new Intent(context, typeof(ListagemRepresentadas));
            i.AddFlags(ActivityFlags.NoAnimation);
            context.StartActivity(i);
        }

        protected override ListagemController<Core.Representadas.Representada> CriarController()
        {
            return new ListagemRepresentadasController(new AndroidDeviceContext(this));
        }

        protected override void AdicionarLayoutDinamicamente(View v)
        {
        }

        protected override int BuscarLayout()
        {
            return 2131558634;
        }

        protected override BaseAdapter GerarAdapter(List<Representada> items)
        {
            return new AdapterRepresentadas(this, items);
        }

        protected override void ItemSelecionado(Representada item)
        {
            var intent = new Intent(this, typeof(ListagemDeProduto));
            // The product list gets the selected record's ID under "RepresentadaID" and a
            // navigation-flow flag set to true.
            intent.PutExtra("RepresentadaID", item.ID);
            intent.PutExtra("FluxoDeNavegacao", true);
            StartActivity(intent);
        }

        protected override void AdicionarRegistro()
        {

        }

        protected override void EditarRegistro()
        {

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The Home (up) button goes back only when the side menu is not shown. In every case
            // the item is still passed to the base class, which may handle Home as well.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                if (this.ExibirMenuLateral == false)
                {
                    this.OnBackPressed();
                }
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
