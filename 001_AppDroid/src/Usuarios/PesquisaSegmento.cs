using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using Core.Empresas;

namespace App.Droid.Usuarios
{
    /// <summary>
    /// Sign-up step after the profile: lists the company segments, records the chosen one and
    /// passes the data on to the user-count step.
    /// </summary>
    [Activity(Label = "Pesquisa Segmento", Theme = "@style/AppTheme")]
    public sealed class PesquisaSegmento : PesquisaListagem
    {
        protected override void DefinirContentView()
        {
            SetContentView(Resource.Layout.pesquisa_generica_listview);
        }

        protected override void CriarListagem()
        {
            // Every entry of Segmentos is listed in key order, with the key as the item's Id.
            var itens = InformacoesEmpresa.Segmentos
                .OrderBy(segmento => segmento.Key)
                .Select(segmento => new Utils.PesquisaItem { Id = segmento.Key, Texto = segmento.Value, ImagemResourceId = Resource.Drawable.ic_logo_portal })
                .ToList();
            var listView = FindViewById<ListView>(Resource.Id.lista_itens);
            listView.Adapter = new Utils.PesquisaItemAdapter(this, itens);
            listView.ItemClick += ProximaEtapa;
        }

        /// <summary>
        /// Saves the chosen segment as the dictionary key, not its display text.
        /// </summary>
        private void ProximaEtapa(object sender, AdapterView.ItemClickEventArgs e)
        {
            var listView = sender as ListView;
            var adapter = listView.Adapter as Utils.PesquisaItemAdapter;
            DadosCadastro.Segmento = adapter[e.Position].Id;
            var proximaActivity = new Intent(this, typeof(PesquisaQuantidadeUsuarios));

            proximaActivity.PutExtra("dadosCadastro", Newtonsoft.Json.JsonConvert.SerializeObject(DadosCadastro));
            StartActivity(proximaActivity);
        }
    }
}
