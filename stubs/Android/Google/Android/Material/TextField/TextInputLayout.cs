// Stand-in for Google.Android.Material.TextField.TextInputLayout (material): holds its EditText (taking over its hint)
// and keeps the hint, error, helper and placeholder texts and the start / end icons; the end icon clears the text
// (clear_text mode) or runs its click listener.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public const int EndIconCustom = -1;
        public const int EndIconNone = 0;
        public const int EndIconPasswordToggle = 1;
        public const int EndIconClearText = 2;
        public const int EndIconDropdownMenu = 3;
        public const int BoxBackgroundNone = 0;
        public const int BoxBackgroundFilled = 1;
        public const int BoxBackgroundOutline = 2;

        ICharSequence _erro;
        View.IOnClickListener _cliqueNoIconeDoFim;
        View _iconeDoFim;
        int _modoDoIconeDoFim = EndIconNone;

        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public TextInputLayout(Context context) : base(context) { Orientation = global::Android.Widget.Orientation.Vertical; }
        public TextInputLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        /// <summary>
        /// Only endIconMode and errorEnabled are read from attrs here; Material also reads its
        /// other attributes, such as hint, helperText and counterEnabled.
        /// </summary>
        public TextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Orientation = global::Android.Widget.Orientation.Vertical;
            var modo = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "endIconMode");
            if (!string.IsNullOrEmpty(modo))
                EndIconMode = modo switch { "custom" => EndIconCustom, "password_toggle" => EndIconPasswordToggle, "clear_text" => EndIconClearText, "dropdown_menu" => EndIconDropdownMenu, _ => EndIconNone };
            if (attrs?.GetAttributeBooleanValue(LayoutInflater.NamespaceApp, "errorEnabled", false) == true) ErrorEnabled = true;
        }

        public EditText EditText { get; private set; }

        // The EditText child is the layout's field: its hint moves to the layout (as Material does).
        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            // A second EditText child is added but ignored here, whereas Material throws
            // IllegalArgumentException; Material also wraps the field in an inner frame rather
            // than adding it directly.
            if (child is EditText campo && EditText == null)
            {
                EditText = campo;
                // The hint moves even when HintEnabled is false, unlike Material, which takes the
                // field's hint only while the hint is enabled.
                if (HintFormatted == null && campo.HintFormatted != null)
                {
                    HintFormatted = campo.HintFormatted;
                    campo.HintFormatted = null;
                }
                // Focus is ignored here: the clear-text icon shows whenever there is text, while
                // Material shows it only when the field also has focus.
                campo.TextChanged += (s, e) => { if (_modoDoIconeDoFim == EndIconClearText) EndIconVisible = campo.Length() > 0; };
            }
        }

        // Hint, helper, placeholder, counter
        public string Hint { get => HintFormatted?.ToString(); set => HintFormatted = value == null ? null : new Java.Lang.String(value); }
        public ICharSequence HintFormatted { get; set; }
        public bool HintEnabled { get; set; } = true;
        public bool HintAnimationEnabled { get; set; } = true;
        public int HintTextAppearance { get; private set; }
        public void SetHintTextAppearance(int resId) => HintTextAppearance = resId;
        public ColorStateList HintTextColor { get; set; }
        public ColorStateList DefaultHintTextColor { get; set; }

        public string HelperText
        {
            get => HelperTextFormatted?.ToString();
            set => HelperTextFormatted = value == null ? null : new Java.Lang.String(value);
        }
        public ICharSequence HelperTextFormatted
        {
            get => HelperTextEnabled ? _ajuda : null;
            set
            {
                if (value == null || value.Length() == 0) { if (HelperTextEnabled) HelperTextEnabled = false; return; }
                if (!HelperTextEnabled) HelperTextEnabled = true;
                _ajuda = value;
            }
        }
        ICharSequence _ajuda;
        public bool HelperTextEnabled { get; set; }

        public string PlaceholderText
        {
            get => PlaceholderTextFormatted?.ToString();
            set => PlaceholderTextFormatted = value == null ? null : new Java.Lang.String(value);
        }
        public ICharSequence PlaceholderTextFormatted { get; set; }
        public string PrefixText { get; set; }
        public string SuffixText { get; set; }
        public bool CounterEnabled { get; set; }
        public int CounterMaxLength { get; set; } = -1;

        // Error: a non-empty error turns the error on; null or empty clears it.
        public string Error
        {
            get => ErrorFormatted?.ToString();
            set => ErrorFormatted = value == null ? null : new Java.Lang.String(value);
        }
        public ICharSequence ErrorFormatted
        {
            get => ErrorEnabled ? _erro : null;
            set
            {
                if (value == null || value.Length() == 0) { _erro = null; return; }
                if (!ErrorEnabled) ErrorEnabled = true;
                _erro = value;
            }
        }
        bool _erroHabilitado;
        public bool ErrorEnabled
        {
            get => _erroHabilitado;
            set { _erroHabilitado = value; if (!value) _erro = null; }
        }
        public Drawable ErrorIconDrawable { get; set; }
        public void SetErrorIconDrawable(Drawable errorIconDrawable) => ErrorIconDrawable = errorIconDrawable;
        public void SetErrorIconDrawable(int resId) => ErrorIconDrawable = resId == 0 ? null : Drawable.DoRecurso(Context, resId);
        public ColorStateList ErrorIconTintList { get; set; }
        /// <summary>
        /// Both setters ignore their argument, unlike Material, which restyles the error text.
        /// </summary>
        public void SetErrorTextAppearance(int resId) { }
        public void SetErrorTextColor(ColorStateList errorTextColor) { }

        // Start icon
        public Drawable StartIconDrawable { get; set; }
        public void SetStartIconDrawable(Drawable startIconDrawable) => StartIconDrawable = startIconDrawable;
        public void SetStartIconDrawable(int resId) => StartIconDrawable = resId == 0 ? null : Drawable.DoRecurso(Context, resId);
        public ColorStateList StartIconTintList { get; set; }
        public void SetStartIconTintList(ColorStateList startIconTintList) => StartIconTintList = startIconTintList;
        public void SetStartIconOnClickListener(View.IOnClickListener listener) => CliqueNoIconeDoInicio = listener;
        internal View.IOnClickListener CliqueNoIconeDoInicio { get; private set; }

        // End icon
        public int EndIconMode
        {
            get => _modoDoIconeDoFim;
            set
            {
                _modoDoIconeDoFim = value;
                EndIconVisible = value != EndIconNone && (value != EndIconClearText || (EditText?.Length() ?? 0) > 0);
            }
        }
        public bool EndIconVisible { get; set; }
        public bool IsEndIconVisible => EndIconVisible;
        public bool EndIconCheckable { get; set; }
        public Drawable EndIconDrawable { get; set; }
        public void SetEndIconDrawable(Drawable endIconDrawable) => EndIconDrawable = endIconDrawable;
        public void SetEndIconDrawable(int resId) => EndIconDrawable = resId == 0 ? null : Drawable.DoRecurso(Context, resId);
        public ColorStateList EndIconTintList { get; private set; }
        public void SetEndIconTintList(ColorStateList endIconTintList) => EndIconTintList = endIconTintList;
        public void SetEndIconOnClickListener(View.IOnClickListener endIconOnClickListener) => _cliqueNoIconeDoFim = endIconOnClickListener;
        public string EndIconContentDescription { get; set; }

        /// <summary>The device taps the end icon: its click listener (given the icon's view, id text_input_end_icon), else the mode's own action (clear the text, show or hide the password).</summary>
        public void ClicarNoIconeDoFim()
        {
            if (!EndIconVisible) return;
            if (_cliqueNoIconeDoFim != null) { _cliqueNoIconeDoFim.OnClick(_iconeDoFim ??= new ImageButton(Context) { Id = global::Android.Host.Recursos.Id("id", "text_input_end_icon") }); return; }
            if (EditText == null) return;
            // Password toggle only flips SenhaVisivel and leaves the EditText's display unchanged,
            // whereas Material swaps the field's transformation method to show or mask the text.
            if (_modoDoIconeDoFim == EndIconClearText) EditText.Text = "";
            else if (_modoDoIconeDoFim == EndIconPasswordToggle) SenhaVisivel = !SenhaVisivel;
        }

        /// <summary>Whether password_toggle shows the password.</summary>
        public bool SenhaVisivel { get; private set; }

        // Box
        public int BoxBackgroundMode { get; set; } = BoxBackgroundFilled;
        public int BoxBackgroundColor { get; set; }
        public void SetBoxBackgroundColorResource(int boxBackgroundColorId) => BoxBackgroundColor = Context.Resources.GetColor(boxBackgroundColorId, null);
        public int BoxStrokeColor { get; set; }
        /// <summary>
        /// Ignores the radii, unlike Material, which reshapes the box corners.
        /// </summary>
        public void SetBoxCornerRadii(float boxCornerRadiusTopStart, float boxCornerRadiusTopEnd, float boxCornerRadiusBottomStart, float boxCornerRadiusBottomEnd) { }
    }
}
