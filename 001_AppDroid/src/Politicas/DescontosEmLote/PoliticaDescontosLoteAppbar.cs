/*
 * Wraps the app bar of the bulk discount screen and exposes its toolbar. NotificarViewModel sets
 * the subtitle from a text that the core services build from the policy view models. Make looks up
 * app_bar in the activity, so the content view must already be set.
 */
using Android.App;
using AndroidX.AppCompat.Widget;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Google.Android.Material.AppBar;
using System.Collections.Generic;

namespace App.Droid.Politicas.DescontosEmLote
{
    public class PoliticaDescontosLoteAppbar
    {
        private AppBarLayout _root;
        private AppCompatTextView _subtitulo;
        private Toolbar _toolbar;

        private PoliticaDescontosLoteAppbar(AppBarLayout appBar)
        {
            _root = appBar;
            // The subtitle and toolbar are looked up once inside the app bar layout and kept for
            // later calls.
            _subtitulo = _root.FindViewById<AppCompatTextView>(Resource.Id.subtituloTextView);
            _toolbar = _root.FindViewById<Toolbar>(Resource.Id.appbar);
        }

        public Toolbar Toolbar => _toolbar;

        public static PoliticaDescontosLoteAppbar Make(Activity activity)
        {
            return new PoliticaDescontosLoteAppbar(activity.FindViewById<AppBarLayout>(Resource.Id.app_bar));
        }
        public void NotificarViewModel(IEnumerable<PoliticaViewModel> viewModels)
        {
            // The whole list is passed in, so an empty list still produces a subtitle from the
            // service rather than leaving the old text.
            _subtitulo.Text = PoliticasComerciaisServices.ObterSubtituloParaDescontoEmLote(viewModels);
        }
    }
}
