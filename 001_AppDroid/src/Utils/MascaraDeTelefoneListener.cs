/*
 * Phone-mask text watcher: each change is masked, written back, and the cursor moved to the end.
 * editText must be set before the watcher is attached.
 */
using Android.Widget;
using Android.Text;
using Core.Infraestrutura.Utils;

namespace App.Droid.Utils {
    public class MascaraDeTelefoneListener : Java.Lang.Object, ITextWatcher {
        private readonly MascaraDeTelefone _mascaraDeTelefone;

        public EditText editText;
        private bool isUpdating;
        private string old = string.Empty;

        public MascaraDeTelefoneListener() {
            _mascaraDeTelefone = new MascaraDeTelefone();
        }

        public void AfterTextChanged(IEditable s) {
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after) {
        }

        /// <summary>
        /// The write to editText fires this method again; that call sees isUpdating, stores the
        /// unmasked text in old and clears the flag.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count) {
            if (isUpdating) {
                old = MascaraDeTelefone.RemoverMascara(s.ToString());
                isUpdating = false;
                return;
            }

            string str = _mascaraDeTelefone.ObterTextoComMascara(old, s.ToString());

            isUpdating = true;
            editText.Text = str;
            editText.SetSelection(str.Length);
        }
    }
}
