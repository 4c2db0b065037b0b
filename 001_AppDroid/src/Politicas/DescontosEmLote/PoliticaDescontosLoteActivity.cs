/*
 * Lists the commercial policies that can be applied as a bulk discount to one order. The static
 * Apresentar works out the rules for the order, serializes them to JSON and puts them in the
 * Intent with the order id. OnCreate reads both back and then fills the app bar subtitle and the
 * card list. Tapping a rule card opens the apply-discount screen with a request code. If that
 * screen reports that a bulk discount was applied, this screen finishes with Ok and a flag extra.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Core.PoliticasComerciais;
using System.Collections.Generic;
using Newtonsoft.Json;
using AndroidX.AppCompat.App;
using App.Droid.Politicas.Sugestoes;
using AndroidX.AppCompat.Widget;
using Core.PoliticasComerciais.Factories;

namespace App.Droid.Politicas.DescontosEmLote
{
    [Activity(Label = "PoliticaDescontosLoteActivity")]
    public class PoliticaDescontosLoteActivity : AppCompatActivity
    {
        const string IntentKeyPoliticas = "IntentKeyPoliticas";
        const string IntentKeyPedidoId = "IntentKeyPedidoId";
        const string IntentKeyUsuarioAplicouDescontoEmLote = "IntentKeyUsuarioAplicouDescontoEmLote";
        /// <summary>
        /// The request code matched in OnActivityResult to recognise results from the
        /// apply-discount screen.
        /// </summary>
        const int RequestCodeAplicarDescontoActivity = 1;

        /// <summary>
        /// Starts as an empty list, so the toolbar and presenter receive an empty list when the
        /// policies extra is missing or blank.
        /// </summary>
        private IList<PoliticaViewModel> _politicas = new List<PoliticaViewModel>();
        private int _pedidoId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityPoliticaDescontosLote);
            // Loading must come before SetupToolbar and SetupPoliticaPresenter, because both read
            // _politicas and _pedidoId is passed on when a card is tapped.
            CarregarPoliticas();
            CarregarPedidoId();
            SetupToolbar();
            SetupPoliticaPresenter();
        }
        private void SetupToolbar()
        {
            var appbar = PoliticaDescontosLoteAppbar.Make(this);
            appbar.NotificarViewModel(_politicas);
            SetSupportActionBar(appbar.Toolbar);
            // The navigation button finishes without setting a result, so the caller sees no
            // applied discount.
            appbar.Toolbar.NavigationClick += (object sender, Toolbar.NavigationClickEventArgs e) => Finish();

        }
        private void SetupPoliticaPresenter()
        {
            var regraPresenter = new PoliticaSugestoes(this, FindViewById<RecyclerView>(Resource.Id.politicasRecyclerView));
            regraPresenter.AtribuirPoliticas(_politicas);
            regraPresenter.PoliticaRegraCardNavegarAdiante += (sender, args) => ApresentarActivityDeAplicarDesconto(args.PoliticaViewModel, args.PoliticaRegraViewModel);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                case RequestCodeAplicarDescontoActivity:

                    // Reading the result code and data is left to the apply-discount activity,
                    // which owns that result format.
                    var usuarioAplicouDescontoEmLote = PoliticaDescontosLoteAplicarDescontoActivity.UsuarioAplicouDescontoEmLote(resultCode, data);

                    if (usuarioAplicouDescontoEmLote)
                    {
                        // Only a confirmed bulk discount closes this screen; otherwise it stays
                        // open so another rule can be picked.
                        RetornarResultadoDaActivity(this);
                    }
                    break;

                default:
                    base.OnActivityResult(requestCode, resultCode, data);
                    break;
            }
        }

        private void CarregarPedidoId()
        {
            // Becomes 0 when there is no Intent, and also when the key is absent, since
            // Bundle.GetInt defaults to 0.
            _pedidoId = Intent?.Extras.GetInt(IntentKeyPedidoId) ?? 0;
        }

        private void CarregarPoliticas()
        {
            var intent = Intent?.Extras?.GetString(IntentKeyPoliticas);
            if (string.IsNullOrWhiteSpace(intent))
            {
                return;
            }
            // Replaces the empty default with the list serialized by Apresentar.
            _politicas = JsonConvert.DeserializeObject<IList<PoliticaViewModel>>(intent);
        }

        private void ApresentarActivityDeAplicarDesconto(PoliticaViewModel politica, PoliticaRegraViewModel regra)
        {
            PoliticaDescontosLoteAplicarDescontoActivity.Apresentar(this, RequestCodeAplicarDescontoActivity, _pedidoId, politica, regra);
        }

        /// <summary>
        /// The launcher receives the finished Intent, so the caller decides how the activity is
        /// started, for example for a result.
        /// </summary>
        internal static void Apresentar(Activity activity, System.Action<Intent> launcher, int pedidoId)
        {
            // The rules are computed here, before the activity exists, and travel as a JSON string
            // extra, so OnCreate does not query them again.
            var regrasParaDescontoEmLote = ObterRegrasParaDescontoEmLoteFactory.Make().Executar(pedidoId);
            var viewModelsString = JsonConvert.SerializeObject(regrasParaDescontoEmLote);
            var intent = new Intent(activity, typeof(PoliticaDescontosLoteActivity));
            intent.PutExtra(IntentKeyPoliticas, viewModelsString);
            intent.PutExtra(IntentKeyPedidoId, pedidoId);
            launcher(intent);
        }

        private static void RetornarResultadoDaActivity(PoliticaDescontosLoteActivity activity)
        {
            // The flag is sent together with Result.Ok; Finish then returns control to the caller.
            var data = new Intent();
            data.PutExtra(IntentKeyUsuarioAplicouDescontoEmLote, true);
            activity.SetResult(Result.Ok, data);
            activity.Finish();
        }
    }
}
