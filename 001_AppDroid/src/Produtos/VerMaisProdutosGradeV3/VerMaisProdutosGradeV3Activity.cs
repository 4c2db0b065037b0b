/*
 * Activity that lists every variation of a grade V3 product in a vertical RecyclerView. Callers
 * pass the products, price tables and stock flag through the static fields before starting it.
 * OnCreate copies the list and tables into instance fields and nulls the statics, so they must be
 * set again for each launch, while ControlaEstoque is left as it was. Keyboard, orientation and
 * screen-size changes are declared as handled, so the activity is not recreated for them.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils;
using Core.Pedidos.Modelo.UseCases;
using Core.Produtos;
using System.Collections.Generic;

namespace App.Droid.Produtos.VerMaisProdutosGradeV3
{
    [Activity(Label = "VerMaisProdutosGradeV3",
      ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class VerMaisProdutosGradeV3Activity : AppCompatActivity
    {
        public static List<Produto> ProdutosParaVisualizacao;
        private List<Produto> _produtosParaVisualizacao;
        public static bool ControlaEstoque;
        public static List<Core.TabelasDePreco.ITabelaPreco> TabelaPrecos;
        private List<Core.TabelasDePreco.ITabelaPreco> _tabelaPrecos;
        private RecyclerView _recyclerView;
        private TextView _tituloGrade;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features must be requested before content is set, so this precedes
            // base.OnCreate and SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_ver_mais_produtos_grade_v3);
            CarregarLayouts();
            ConfigurarToolbar();

            _produtosParaVisualizacao = ProdutosParaVisualizacao;
            // The static is read once; a later OnCreate finds it null.
            ProdutosParaVisualizacao = null;

            _tabelaPrecos = TabelaPrecos;
            TabelaPrecos = null;

            // The adapter receives the copied list and tables plus the current static stock flag.
            var adapter = new ProdutosGradeV3Adapter(_produtosParaVisualizacao, ControlaEstoque, _tabelaPrecos);
            _recyclerView.SetAdapter(adapter);
        }

        private void CarregarLayouts()
        {
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.rclGradeV3);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this) { Orientation = LinearLayoutManager.Vertical });
        }

        private void ConfigurarToolbar()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // A layout without a toolbar simply keeps the default action bar setup.
            if (toolbar == default) return;

            SetSupportActionBar(toolbar);
            SupportActionBar?.SetHomeAsUpIndicator(Resource.Drawable.ic_keyboard_backspace);
            SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
            Title = "Todas as variações";

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if(item.ItemId == Android.Resource.Id.Home)
            {
                // The toolbar's home arrow behaves like the back button.
                OnBackPressed();
            }
            return base.OnOptionsItemSelected(item);
        }

    }
}
