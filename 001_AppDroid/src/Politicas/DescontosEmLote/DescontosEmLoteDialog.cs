/*
 * Shows a dialog with three choices: seller discounts, commercial policy discounts, and cancelling
 * the edit. Choosing one raises the matching event and then closes the dialog. Apresentar replaces
 * any dialog already shown under the same tag and returns the new instance, so the caller can
 * subscribe to its events. Dispensar finds the dialog by that tag and closes it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using System;

namespace App.Droid.Politicas.DescontosEmLote
{
    public class DescontosEmLoteDialog : DialogFragment
    {
        /// <summary>
        /// One tag is used to find an earlier instance to replace, to show the new one and to
        /// dismiss it, so only one dialog is tracked at a time.
        /// </summary>
        const string DialogTag = "DescontosEmLoteDialog";
        public event EventHandler DescontosDoVendedorClick;
        public event EventHandler DescontosDePoliticaComercialClick;
        public event EventHandler CancelarEdicaoClick;

        public static DescontosEmLoteDialog Apresentar(AppCompatActivity activity)
        {
            // The old fragment is removed and the new one shown in the same transaction, and the
            // transaction goes on the back stack, so Back pops it.
            var transaction = activity.SupportFragmentManager.BeginTransaction();
            var fragmentAntigo = activity.SupportFragmentManager.FindFragmentByTag(DialogTag);
            if (fragmentAntigo != null)
            {
                transaction.Remove(fragmentAntigo);
            }
            transaction.AddToBackStack(null);
            var fragment = new DescontosEmLoteDialog();
            fragment.Show(transaction, DialogTag);
            return fragment;
        }

        public static void Dispensar(AppCompatActivity activity)
        {
            var fragment = activity.SupportFragmentManager.FindFragmentByTag(DialogTag) as DescontosEmLoteDialog;
            // Nothing happens when no fragment has the tag or when the fragment found is some
            // other type.
            fragment?.Dismiss();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base view is replaced at once by the inflated layout, so only
            // LayoutDescontosEmLotes is shown.
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.LayoutDescontosEmLotes, container, false);
            view.FindViewById<View>(Resource.Id.descontosDoVendedor).Click += (object sender, EventArgs e) =>
            {
                // The event is raised before Dismiss, so subscribers run while the dialog is still
                // attached; a missing subscriber only skips the event.
                DescontosDoVendedorClick?.Invoke(this, e);
                Dismiss();
            };
            view.FindViewById<View>(Resource.Id.descontosComerciais).Click += (object sender, EventArgs e) =>
            {
                DescontosDePoliticaComercialClick?.Invoke(this, e);
                Dismiss();
            };
            view.FindViewById<View>(Resource.Id.botaoCancelarEdicaoDaCDA).Click += (object sender, EventArgs e) =>
            {
                CancelarEdicaoClick?.Invoke(this, e);
                Dismiss();
            };
            return view;
        }
    }
}
