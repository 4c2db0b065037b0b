/*
 * Shows a read-only list of the order items a bulk-discount rule affects, with the policy name and
 * a title built from the items. Apresentar serializes the item view models into a string extra and
 * starts the screen without expecting a result. OnCreate deserializes them and hands the list to
 * the recycler adapter; the toolbar's navigation button only finishes.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils;
using Core.PoliticasComerciais.DescontosEmLote;

namespace App.Droid.Politicas.DescontosEmLote
{
    [Activity(Label = "Regra aplicada itens", MainLauncher = false)]
    public class PoliticaRegraAplicadaItensActivity : AppCompatActivity
    {
        /// <summary>
        /// Intent extra keys shared by Apresentar and OnCreate.
        /// </summary>
        private const string Itens = "Itens";
        private const string NomeDaPolitica = "NomeDaPolitica";
        private AppCompatTextView _nomePolitica;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.politica_regra_aplicada_itens);
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbarActivity);
            toolbar.Title = "Voltar";
            SetSupportActionBar(toolbar);
            toolbar.NavigationClick += (sender, args) => Finish();
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.politica_itens_recyclerview);
            // Draws a divider between rows, which are stacked by a vertical linear layout manager.
            var dividerItemDecoration = new DividerItemDecorator(this);
            recyclerView.AddItemDecoration(dividerItemDecoration);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            var itens = CarregarItens();
            var adapter = new PoliticaRegraAplicadaItensRecyclerViewAdapter(itens);
            recyclerView.SetAdapter(adapter);
            // The title is computed from the same list the adapter shows, including when that list
            // is empty.
            FindViewById<AppCompatTextView>(Resource.Id.politica_descontos_em_lote_itens_afetados_label).Text = DescontoEmLotePresenter.ObterTituloParaDescontoEmLoteItensAfetados(itens);
            _nomePolitica = FindViewById<AppCompatTextView>(Resource.Id.politica_itens_nome_politica);
            // Null when no name extra was sent, which leaves the text empty.
            _nomePolitica.Text = Intent?.Extras?.GetString(NomeDaPolitica);
        }

        internal static void Apresentar(AppCompatActivity activity, string nomeDaPolitica, IEnumerable<RegraAplicadaItemViewModel> regraAplicadaItems)
        {
            var regraAplicadaItemsSerializado = RegraAplicadaItemViewModel.Serializar(regraAplicadaItems);
            var intent = new Intent(activity, typeof(PoliticaRegraAplicadaItensActivity));
            intent.PutExtra(Itens, regraAplicadaItemsSerializado);
            intent.PutExtra(NomeDaPolitica, nomeDaPolitica);
            activity.StartActivity(intent);
        }

        private List<RegraAplicadaItemViewModel> CarregarItens()
        {
            var regraAplicadaItensSerializado = Intent?.Extras?.GetString(Itens);
            // A missing or blank extra yields an empty list, so the screen shows no rows.
            if (string.IsNullOrWhiteSpace(regraAplicadaItensSerializado)) return new List<RegraAplicadaItemViewModel>();
            return RegraAplicadaItemViewModel.Desserializar(regraAplicadaItensSerializado);
        }
    }
}
