/*
 * Gives an EditText a clear icon on its right that shows only while the field both has text and
 * has focus. Text changes and focus changes both recompute the icon. A touch on the right drawable
 * runs the caller's clear action through TextViewDrawableTouchEventHandler.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using App.Droid.Utils;
using System;

namespace App.Droid.Extensions
{
    public static class EditText_ConfigurarBotaoDeLimpar
    {
        public static void ConfigurarBotaoDeLimpar(this EditText @this, Action clearAction)
        {
            @this.AfterTextChanged += new EventHandler<AfterTextChangedEventArgs>(DefinirIconeSeBaseandoNaPresencaDeTexto);
            @this.FocusChange += new EventHandler<View.FocusChangeEventArgs>(DefinirIconeSeBaseandoNaPresencaDeTexto);

            ConfigurarAcaoDeLimparAoClicarNoIcone(@this, clearAction);
        }

        private static void DefinirIconeSeBaseandoNaPresencaDeTexto(object sender, View.FocusChangeEventArgs e)
        {
            // A focus event carries no text, so the field's current Text is read instead.
            DefinirIconeSeBaseandoNaPresencaDeTexto(sender as EditText, !string.IsNullOrEmpty((sender as EditText).Text));
        }

        private static void DefinirIconeSeBaseandoNaPresencaDeTexto(object sender, AfterTextChangedEventArgs args)
        {
            // After a text change, the length of the edited buffer decides whether text is
            // present.
            DefinirIconeSeBaseandoNaPresencaDeTexto(sender as EditText, args.Editable.Length() > 0);
        }

        private static void DefinirIconeSeBaseandoNaPresencaDeTexto(EditText @this, bool textoPreenchido)
        {
            // && binds before ?:, so the icon appears only when both conditions hold. A resource
            // id of 0 removes the drawable.
            var hasText = textoPreenchido && @this.HasFocus ? Resource.Drawable.ic_clear : 0;
            @this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, hasText, 0);
        }

        private static void ConfigurarAcaoDeLimparAoClicarNoIcone(EditText view, Action clearAction)
            => TextViewDrawableTouchEventHandler.ConfigurarClickNoDrawableDaDireita(view, clearAction);
    }
}
