/*
 * Keeps an EditText formatted as a currency amount whose typed digits fill the value from the
 * right. AfterTextChanged keeps only the digits, reads them as a whole number, divides by ten to
 * the power of the decimal places, and writes the culture's currency text back with the cursor at
 * the end.
 */
using Android.Text;
using Android.Widget;
using Java.Lang;
using System;
using System.Globalization;
using System.Linq;

namespace App.Droid.Utils.Componentes.CampoTexto.Watchers
{
    public class TextoMonetarioWatcher : Java.Lang.Object, ITextWatcher
    {
        private readonly EditText _editText;
        /// <summary>
        /// Controlador para evitar ficar em um loop infinito de chamada do próprio método a cada alteração feita programaticamente.
        /// </summary>
        private bool _emAtualizacao;
        private readonly int _qtdDecimais;

        public TextoMonetarioWatcher(EditText editText, int qtdDecimais)
        {
            _editText = editText;
            _qtdDecimais = qtdDecimais;
        }

        public void AfterTextChanged(IEditable editable)
        {
            // Writing Text below re-enters this method; the flag makes that nested call return at
            // once.
            if (_emAtualizacao) return;
            _emAtualizacao = true;

            var valueAtual = editable.ToString();
            // Empty text is left alone, so the field can be cleared completely.
            if (string.IsNullOrEmpty(valueAtual))
            {
                _emAtualizacao = false;
                return;
            }

            // If the text has no digits, or too many for a decimal, TryParse fails and the text
            // stays as typed.
            if (decimal.TryParse(RemoverNaoNumericos(valueAtual), out var parsedValue))
            {
                // With two places, typing 5 after "R$ 12,34" gives the digits 12345, which become
                // 123.45 and, under a pt-BR culture, the text "R$ 123,45".
                var valorFormatado = AjustarCasasDecimais(parsedValue);

                var clearFormatedValue = FormatarResultadoComMascara(valorFormatado);

                _editText.Text = clearFormatedValue;
                _editText.SetSelection(clearFormatedValue.Length);
            }
            _emAtualizacao = false;
        }

        private string FormatarResultadoComMascara(decimal valorFormatado)
        {
            // The currency symbol, separators and grouping all come from CurrentCulture, not from
            // the field.
            return string.Format(CultureInfo.CurrentCulture, "{0:C" + _qtdDecimais + "}", valorFormatado);
        }

        private decimal AjustarCasasDecimais(decimal parsedValue)
        {
            // Math.Pow returns a double; for two places, 10^2 = 100 converts exactly to decimal.
            var divisor = (decimal)Java.Lang.Math.Pow(10, _qtdDecimais);
            return parsedValue / divisor;
        }

        private string RemoverNaoNumericos(string value) => value.Where(char.IsDigit).Aggregate("",(current, c) => current + c);

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
        }
    }
}
