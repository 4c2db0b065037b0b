/*
 * Sets an EditText up for decimal entry. The raw input type allows digits with a decimal point,
 * and a text watcher handles the text; the watcher is either a CampoDecimal built for the field or
 * one the caller supplies. A helper also replaces the text without running the watcher.
 */
using Android.Content;
using Android.Text;
using Android.Widget;
using App.Droid.CasasDecimais;
using Core.CasasDecimais;
using System;

namespace App.Droid.Extensions
{
    public static class EditText_AplicarMascaraDecimal
    {
        public static void AplicarMascaraDecimal(this EditText editText, CamposEnum campo, Context context, Action<CamposEnum> callback = null)
        {
            editText.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
            editText.AddTextChangedListener(new CampoDecimal(campo, editText, context, callback));
        }

        public static void AplicarMascaraDecimal(this EditText editText, ITextWatcher watcher)
        {
            editText.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
            editText.AddTextChangedListener(watcher);
        }

        public static void AlterarTextoSemDispararEvento(this EditText editText, string texto, ITextWatcher watcher)
        {
            // Removing the watcher first keeps this assignment from firing it. It must be the same
            // instance that was added, or the attached watcher still runs.
            editText.RemoveTextChangedListener(watcher);
            editText.Text = texto;
            editText.AddTextChangedListener(watcher);
        }
    }
}
