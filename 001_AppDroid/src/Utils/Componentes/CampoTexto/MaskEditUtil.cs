/*
 * Builds text watchers that rewrite an EditText's content to fit a fixed pattern, and strips the
 * pattern characters back out. Mask wraps an EditText and a pattern in a private MaskTextWatcher.
 * Its OnTextChanged unmasks the current text, rebuilds it against the pattern and writes it back
 * to the EditText. Unmask removes the separator characters that the format constants use.
 */
using Android.Text;
using Android.Widget;
using Java.Lang;

namespace App.Droid.Utils.Componentes.CampoTexto
{
    public abstract class MaskEditUtil
    {
        /// <summary>
        /// In every pattern, '#' is a position filled from the typed text and any other character
        /// is a literal.
        /// </summary>
        public const string FormatCpf = "###.###.###-##";

		public const string FormatCnpj = "##.###.###/####-##";

        public const string FormatFone = "(##)####-#####";

        public const string FormatCep = "#####-###";

        public const string FormatDate = "##/##/####";

        public const string FormatHour = "##:##";

		/// <summary>
		/// Abstract with a protected constructor, so the class cannot be instantiated directly.
		/// </summary>
		protected MaskEditUtil()
		{

		}

        private class MaskTextWatcher : Java.Lang.Object, ITextWatcher
        {
            /// <summary>
            /// The unmasked text recorded after this watcher's own last write; a longer new text
            /// means characters were added.
            /// </summary>
            private string oldText = "";
            /// <summary>
            /// Set just before the masked text is written back, so the change that this write
            /// triggers is skipped and only updates oldText.
            /// </summary>
            private bool isUpdating;
            private readonly EditText _editText;
            private readonly string mask;

            public MaskTextWatcher(EditText editText, string mask)
            {
                this._editText = editText;
                this.mask = mask;
            }

            public void AfterTextChanged(IEditable s)
            {
            }

            public void BeforeTextChanged(ICharSequence s, int start, int count,
                                          int after)
            {
            }

            public void OnTextChanged(ICharSequence s, int start, int before,
                                      int count)
            {
                // Worked example with "#####-###": after "12345" was written, typing 6 gives str
                // "123456", which is longer than oldText "12345". The loop emits 12345, inserts
                // '-', then emits 6, and stops at the next '#' because str has run out, giving
                // "12345-6".
                var str = Unmask(s.ToString());
                var maskAux = "";
                if (isUpdating)
                {
                    oldText = str;
                    isUpdating = false;
                    return;
                }
                var index = 0;
                foreach (var m in mask)
                {
                    // Literals are inserted only while the text grows. When it shrinks or keeps
                    // its length, every mask position takes the next character, so the written
                    // text is the raw characters. Characters beyond the mask's length are dropped
                    // in both cases.
                    if (m != '#' &&
                        str.Length > oldText.Length)
                    {
                        maskAux += m;
                        continue;
                    }
                    // Reading past the end of str throws, and the catch ends the loop; this is how
                    // the output stops once the typed characters run out.
                    try
                    {
                        maskAux += str[index];
                    }
                    catch (System.Exception)
                    {
                        break;
                    }
                    index++;
                }
                // Setting Text fires this watcher again at once, so the flag must be set first;
                // the cursor is then moved to the end of the rebuilt text.
                isUpdating = true;
                _editText.Text = maskAux;
                _editText.SetSelection(maskAux.Length);
            }

        }

        /// <summary>
        /// Método para inserir a máscara
        /// </summary>
        /// <param name="editText">Elemento a ser adicionada a máscara</param>
        /// <param name="mask">Máscara que será utilizada</param>
        /// <example>Ex.:
        ///     O comando: CpfEditText.AddTextChangedListener(
        ///     MaskEditUtil.Mask(CpfEditText, "###.###.###-##"));
		///     O comando: CnpjEditText.AddTextChangedListener(
		///     MaskEditUtil.Mask(CnpjEditText, "##.###.###/####-##"));
		///     O comando: CepEditText.AddTextChangedListener(
		///     MaskEditUtil.Mask(CepEditText, "#####-###"));
		///     O comando: FoneEditText.AddTextChangedListener(
		///     MaskEditUtil.Mask(FoneEditText, "(##)####-#####"));
		///     </example>
		/// <returns>Retorna o TextWatcher que aplica a máscara</returns>
		public static ITextWatcher Mask(EditText editText, string mask)
        {
            return new MaskTextWatcher(editText, mask);
        }

        /// <summary>
        /// Método para remover a máscara
        /// </summary>
        /// <param name="s">Texto a ser desformatado</param>
        /// <example>Ex.:
        ///     O comando: MaskEditUtil.Unmask("ee-w");
		///     </example>
		/// <returns>Retorna texto sem máscara</returns>
		public static string Unmask(string s)
        {
            // Only these seven characters are removed and everything else passes through, so "(11)
            // 9876-5432" becomes "1198765432".
            return s.Replace(".", "").Replace("-", "").Replace("/", "").
                Replace("(", "").Replace(")", "").Replace(" ", "").Replace(":", "");
        }
    }
}
