/*
 * Survey step for the number of users: it builds a list of five options from
 * InformacoesEmpresa.DicionarioQuantidadeUsuarios, stores the tapped option's key as
 * QuantidadeUsuarios and opens PesquisaNomeETelefone with the updated data.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Core.Empresas;

namespace App.Droid.Usuarios
{
    [Activity(Label = "Pesquisa Quantidade Usuários", Theme = "@style/AppTheme")]
    public sealed class PesquisaQuantidadeUsuarios : PesquisaListagem
    {
        protected override void DefinirContentView()
        {
            SetContentView(Resource.Layout.pesquisa_generica_listview);
        }

        protected override void CriarListagem()
        {
            // Only the first five dictionary entries are shown, taken by position with ElementAt.
            // Fewer than five entries throws ArgumentOutOfRangeException, and any beyond five are
            // left out. Each item keeps the entry key as Id and the value as text, all with the
            // same icon.
            var itens = new []
            {
                new Utils.PesquisaItem { Id = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(0).Key, Texto = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(0).Value, ImagemResourceId = Resource.Drawable.ic_logo_portal },
                new Utils.PesquisaItem { Id = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(1).Key, Texto = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(1).Value, ImagemResourceId = Resource.Drawable.ic_logo_portal },
                new Utils.PesquisaItem { Id = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(2).Key, Texto = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(2).Value, ImagemResourceId = Resource.Drawable.ic_logo_portal },
                new Utils.PesquisaItem { Id = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(3).Key, Texto = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(3).Value, ImagemResourceId = Resource.Drawable.ic_logo_portal },
                new Utils.PesquisaItem { Id = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(4).Key, Texto = InformacoesEmpresa.DicionarioQuantidadeUsuarios.ElementAt(4).Value, ImagemResourceId = Resource.Drawable.ic_logo_portal }
            };
            var listView = FindViewById<ListView>(Resource.Id.lista_itens);
            listView.Adapter = new Utils.PesquisaItemAdapter(this, itens.ToList());
            listView.ItemClick += ProximaEtapa;
        }

        private void ProximaEtapa(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The item is read back through the adapter at the clicked position, so positions
            // follow the itens array order: position 2 gives the key from ElementAt(2).
            var listView = sender as ListView;
            var adapter = listView.Adapter as Utils.PesquisaItemAdapter;
            DadosCadastro.QuantidadeUsuarios = adapter[e.Position].Id;
            var proximaActivity = new Intent(this, typeof(PesquisaNomeETelefone));

            proximaActivity.PutExtra("dadosCadastro", Newtonsoft.Json.JsonConvert.SerializeObject(DadosCadastro));
            // No Finish here, so back returns to this list, and a new tap overwrites
            // QuantidadeUsuarios.
            StartActivity(proximaActivity);
        }
    }
}
