// Stand-in for Android.Widget.EditText (Mono.Android): a TextView that keeps an editable text, is focusable and
// takes typing through its key listener.
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Java.Lang;

namespace Android.Widget
{
    public class EditText : TextView
    {
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Iniciar(); }
        public EditText(Context context) : base(context) { Iniciar(); }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Iniciar(); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Iniciar(); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Iniciar(); }

        /// <summary>
        /// Focusable, clickable and the key listener are forced here after the base constructor, so
        /// layout attributes cannot turn them off, unlike Android.
        /// </summary>
        void Iniciar()
        {
            Focusable = true;
            FocusableInTouchMode = true;
            Clickable = true;
            KeyListener = TextKeyListener.Instance;
            TrocarTexto(new SpannableStringBuilder(""));
        }

        internal override ICharSequence Guardar(ICharSequence text, BufferType type) => new SpannableStringBuilder(text);

        public void SetSelection(int index) => Selecionar(index, index);
        public void SetSelection(int start, int stop) => Selecionar(start, stop);
        public void SelectAll() => Selecionar(0, Length());
        public void ExtendSelection(int index) => Selecionar(SelectionStart, index);
    }
}
