/*
 * A text watcher that ties the TextInputLayout's end icon to the content: after each change the
 * icon is visible only while the text is non-empty. The before-change and on-change callbacks do
 * nothing.
 */
using Android.Text;
using Google.Android.Material.TextField;
using Java.Lang;

namespace App.Droid.Utils.Componentes.CampoTexto
{
    public class ClearTextWatcher : Java.Lang.Object, ITextWatcher
    {
        private readonly TextInputLayout _til;
        public ClearTextWatcher(TextInputLayout inputLayout)
        {
            this._til = inputLayout;
        }

        public void AfterTextChanged(IEditable s)
        {
            var isVisible = !string.IsNullOrEmpty(s.ToString());
            this._til.EndIconVisible = isVisible;
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
        }
    }
}
