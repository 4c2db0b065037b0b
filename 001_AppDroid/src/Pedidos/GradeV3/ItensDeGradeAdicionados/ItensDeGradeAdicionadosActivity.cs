/*
 * Screen listing the grade items already added, titled with the aggregating item's product name.
 * Callers pass data through the two static fields, which must be set before the activity starts.
 * OnCreate hands the list to a new adapter and then clears the static list; the adapter keeps its
 * own reference, so the rows stay on screen.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Core.Pedidos.Modelo.ItemPedido;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Droid.Pedidos.GradeV3.ItensDeGradeAdicionados
{
    /// <summary>
    /// Handling orientation, keyboard and screen size changes itself keeps the activity from being
    /// recreated on rotation. OnCreate therefore does not run again after the static list has been
    /// cleared.
    /// </summary>
    [Activity(
        Label = "ItensDeGradeAdicionados",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class ItensDeGradeAdicionadosActivity : AppCompatActivity
    {
        public static List<ModeloItemPedido> ModeloItensPedido;
        public static ModeloItemPedido ModeloItemPedidoAgregador;
        private RecyclerView _recyclerView;
        private TextView _tituloGrade;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // RequestWindowFeature must come before any content is set, which is why it runs ahead
            // of base.OnCreate and SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.tela_itens_de_grade_adicionados);
            CarregarLayouts();
            ConfigurarToolbar();

            var adapter = new ItensDeGradeAdicionadosAdapter();
            _recyclerView.SetAdapter(adapter);
            adapter.AtualizarItens(ModeloItensPedido);
            // A null aggregator leaves the title empty instead of throwing.
            _tituloGrade.Text = ModeloItemPedidoAgregador?.ProdutoNome;
            ModeloItensPedido = null;
        }

        private void CarregarLayouts()
        {
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.list);
            _tituloGrade = FindViewById<TextView>(Resource.Id.tituloCarrinho);
            var linearLayoutManager = new LinearLayoutManager(this);
            linearLayoutManager.Orientation = LinearLayoutManager.Vertical;
            _recyclerView.SetLayoutManager(linearLayoutManager);
        }

        private void ConfigurarToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.layoutToolbar);
            if (toolbar == null)
            {
                return;
            }

            SetSupportActionBar(toolbar);
            SupportActionBar?.SetHomeAsUpIndicator(Resource.Drawable.icone_voltar);
            SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
            Title = "Opções adicionadas";
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's up arrow acts as the back button, and the base handler still runs
            // afterwards.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
