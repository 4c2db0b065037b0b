/*
 * Wraps EditTextInputTypeDecimalDigits to limit input to a given number of decimal places. Also
 * provides a setter that formats a nullable decimal with Formatacao.NumeroDecimal at that scale.
 */
using Android.Widget;
using App.Droid.Utils;
using Core.Infraestrutura.Utils;

namespace App.Droid.Extensions
{
    public static class EditText_InputTypeDecimalDigits
    {
        /// <summary>
        /// This overload passes isNullable as false.
        /// </summary>
        public static void SetInputTypeToDecimalDigits(this EditText editText, int scale)
            => EditTextInputTypeDecimalDigits.SetInputTypeToDecimalDigits(editText, scale, false);

        public static void SetInputTypeToDecimalDigits(this EditText editText, int scale, bool isNullable)
            => EditTextInputTypeDecimalDigits.SetInputTypeToDecimalDigits(editText, scale, isNullable);

        public static void SetTextDecimal(this EditText @this, decimal? value, int scale)
            => @this.Text = Formatacao.NumeroDecimal(value, scale);
    }
}
