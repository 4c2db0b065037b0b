/*
 * Makes a Spinner open its dropdown when it gains focus, and give up focus once the user picks an
 * item or picks nothing. RegistrarComportamentoFocavel wires the focus and selection events. The
 * selection handlers clear focus while the focus handler is unsubscribed, so focus changes in that
 * window never reopen the dropdown. FocarSpinnerSemAtivarSelecao uses the same window to give a
 * spinner focus without opening it.
 */
using Android.Views;
using Android.Widget;
using System;

namespace App.Droid.Utils
{
    public static class SpinnerFocusBehaviourHandler
    {
        public static void RegistrarComportamentoFocavel(Spinner spinner)
        {
            spinner.Focusable = true;
            spinner.FocusableInTouchMode = true;
            spinner.FocusChange += AtivarSelecaoSpinner;
            spinner.ItemSelected += DesfocarSpinner;
            spinner.NothingSelected += DesfocarSpinner;
        }

        /// <summary>
        /// Runs on every focus change, so HasFocus filters out focus loss; gaining focus opens the
        /// dropdown through PerformClick.
        /// </summary>
        private static void AtivarSelecaoSpinner(Spinner spinner)
        {
            if (spinner == null) return;

            if (spinner.HasFocus)
            {
                spinner.PerformClick();
            }
        }

        private static void AtivarSelecaoSpinner(object sender, EventArgs eventArgs) => 
            AtivarSelecaoSpinner(sender as Spinner);

        private static void DesfocarSpinner(object sender, AdapterView.ItemSelectedEventArgs e) => 
            DesfocarSpinner(sender as Spinner);

        private static void DesfocarSpinner(object sender, AdapterView.NothingSelectedEventArgs e) => 
            DesfocarSpinner(sender as Spinner);

        private static void DesfocarSpinner(Spinner spinner)
        {
            if (spinner == null) return;

            ExecutarAcaoSemAtivarSelecao(spinner, () => { ResetarFoco(spinner); });
        }

        /// <summary>
        /// Removing the handler while func runs means focus changes caused by func do not open the
        /// dropdown. If func throws, the handler is not added back.
        /// </summary>
        private static void ExecutarAcaoSemAtivarSelecao(Spinner spinner, Action func)
        {
            spinner.FocusChange -= AtivarSelecaoSpinner;
            func?.Invoke();
            spinner.FocusChange += AtivarSelecaoSpinner;
        }

        /// <summary>
        /// Turns focusability off and back on after clearing focus, which leaves the spinner
        /// focusable for the next tap.
        /// </summary>
        private static void ResetarFoco(Spinner spinner)
        {
            spinner.ClearFocus();
            spinner.Focusable = false;
            spinner.FocusableInTouchMode = false;
            spinner.Focusable = true;
            spinner.FocusableInTouchMode = true;
        }

        public static void FocarSpinnerSemAtivarSelecao(Spinner spinner)
        {
            if (spinner == null) return;

            ExecutarAcaoSemAtivarSelecao(spinner, () => { spinner.RequestFocus(); });
        }
    }
}
