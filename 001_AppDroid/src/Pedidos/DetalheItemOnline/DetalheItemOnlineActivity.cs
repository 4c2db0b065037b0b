/*
 * Hosts the online item detail screen. It sets its content layout and, when that layout has a
 * toolbar, makes the toolbar the action bar. The two constants are the intent extra keys that the
 * detail fragment reads to get the item id and the order id.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

namespace App.Droid.Pedidos.DetalheItemOnline
{
    [Activity(Label = "Detalhe Item Online",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class DetalheItemOnlineActivity : AppCompatActivity
    {
        public const string ParametroItemPedidoID = "itemPedidoID";
        public const string ParametroPedidoID = "pedidoID";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.android_recycler_view);
            ConfigurarToolbar();
        }

        private void ConfigurarToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (toolbar == null)
            {
                return;
            }

            SetSupportActionBar(toolbar);
        }
    }
}
