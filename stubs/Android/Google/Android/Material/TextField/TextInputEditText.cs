// Stand-in for Google.Android.Material.TextField.TextInputEditText (material): the EditText of a TextInputLayout; its
// hint is the layout's when the layout took it.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;

namespace Google.Android.Material.TextField
{
    /// <summary>
    /// Hint isn't overridden here, so once the layout takes it this field reads null, whereas
    /// Material's version returns the layout's hint.
    /// </summary>
    public class TextInputEditText : AppCompatEditText
    {
        protected TextInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public TextInputLayout TextInputLayout
        {
            get
            {
                for (var p = Parent; p != null; p = (p as global::Android.Views.View)?.Parent)
                    if (p is TextInputLayout t) return t;
                return null;
            }
        }

        public bool TextInputLayoutFocusedRectEnabled { get; set; }
    }
}
