/*
 * A screen that lists discount policy suggestions for one product and can return a chosen
 * quantity. Apresentar serializes the policies to JSON and starts it for a result with the product
 * id. OnCreate reads both extras back and binds the list. When a rule card's action button is
 * pressed, RetornarResultadoDaActivity puts the quantity as a double plus the product id into an
 * Ok result and finishes. The caller's result handling can use
 * UsuarioSelecionouQuantidadeSugerivel, ObterQuantidadeSugerivelSelecionadaPeloUsuario and
 * ObterProdutoId to read that result.
 */
using Android.App;
using Android.Content;
using Android.OS;

using AndroidX.AppCompat.App;

using Core.PoliticasComerciais;
using System.Collections.Generic;

using AndroidX.AppCompat.Widget;

using Newtonsoft.Json;

namespace App.Droid.Politicas.Sugestoes
{
    [Activity(Label = "Oportunidades de Descontos")]
    public class PoliticaSugestoesActivity : AppCompatActivity
    {
        /// <summary>
        /// Extra key under which Apresentar stores the policies JSON.
        /// </summary>
        private const string Politicas = "PoliticaSugestoesActivity";
        private const string ProdutoId = "ProdutoId";
        private const string QuantidadeSugerivelSelecionadaPeloUsuario = "QuantidadeSugerivelSelecionadaPeloUsuario";
        /// <summary>
        /// Request code passed to StartActivityForResult and checked by
        /// UsuarioSelecionouQuantidadeSugerivel.
        /// </summary>
        public const int RegraDePoliticaSelecionadaPeloUsuario = 100;

        private Toolbar _toolbar;
        private PoliticaSugestoes _politicaSugestoes;
        private int _produtoId;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_politica_sugestoes);

            InicializarInstancias();
        }

        private void InicializarInstancias()
        {
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbarTop);
            SetSupportActionBar(_toolbar);
            _toolbar.NavigationClick += (sender, args) => Finish();
            // A missing intent, extras bundle or key all give 0.
            _produtoId = Intent?.Extras?.GetInt(ProdutoId) ?? default;

            _politicaSugestoes = new PoliticaSugestoes(this, FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.politicas_recycler_view));
            _politicaSugestoes.AtribuirPoliticas(CarregarPoliticas());
        }

        private IList<PoliticaViewModel> CarregarPoliticas()
        {
            var politicasJson = Intent?.Extras?.GetString(PoliticaSugestoesActivity.Politicas);
            // A missing or blank extra gives an empty list, so the screen opens with no items.
            if (string.IsNullOrWhiteSpace(politicasJson))
            {
                return new List<PoliticaViewModel>();
            }
            return JsonConvert.DeserializeObject<IList<PoliticaViewModel>>(politicasJson);
        }

        internal static void Apresentar(AppCompatActivity activity, int produtoId, IEnumerable<PoliticaViewModel> politicas)
        {
            var politicasJson = JsonConvert.SerializeObject(politicas);
            var intent = new Intent(activity, typeof(PoliticaSugestoesActivity));
            intent.PutExtra(PoliticaSugestoesActivity.Politicas, politicasJson);
            intent.PutExtra(ProdutoId, produtoId);
            activity.StartActivityForResult(intent, RegraDePoliticaSelecionadaPeloUsuario);
        }

        internal static void RetornarResultadoDaActivity(PoliticaSugestoesActivity activity, decimal quantidadeSugerivel)
        {
            var intent = new Intent();
            // Intent extras have no decimal type, so the value travels as a double and is
            // converted back in ObterQuantidadeSugerivelSelecionadaPeloUsuario, e.g. 12.5m becomes
            // 12.5 and then 12.5m.
            intent.PutExtra(QuantidadeSugerivelSelecionadaPeloUsuario, System.Convert.ToDouble(quantidadeSugerivel));
            // The product id received at launch is sent back so the caller knows which product the
            // quantity is for.
            intent.PutExtra(ProdutoId, activity._produtoId);
            activity.SetResult(Result.Ok, intent);
            activity.Finish();
        }

        internal static decimal ObterQuantidadeSugerivelSelecionadaPeloUsuario(Activity activity, Intent data)
        {
            // A missing extra reads as 0, which gives 0m.
            return System.Convert.ToDecimal(data.GetDoubleExtra(QuantidadeSugerivelSelecionadaPeloUsuario, default));
        }

        internal static bool UsuarioSelecionouQuantidadeSugerivel(int requestCode, Result resultCode, Intent data)
        {
            // Only the request code and result code are checked; data is not examined, so a match
            // does not prove the extras exist.
            return requestCode == PoliticaSugestoesActivity.RegraDePoliticaSelecionadaPeloUsuario && resultCode == Result.Ok;
        }

        internal static int ObterProdutoId(Activity activity, Intent data)
        {
            // Returns 0 when the extra is missing.
            return data.GetIntExtra(ProdutoId, default);
        }
    }
}
