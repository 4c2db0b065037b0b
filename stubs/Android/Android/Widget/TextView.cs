// Stand-in for Android.Widget.TextView (Mono.Android): keeps its text, hint, error, colours and sizes, and raises
// BeforeTextChanged / TextChanged / AfterTextChanged (and its text watchers) whenever the text is set, and
// EditorAction when the device presses the keyboard's action key.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using Math = System.Math;

namespace Android.Widget
{
    public class TextView : View
    {
        ICharSequence _texto = new Java.Lang.String("");
        readonly List<ITextWatcher> _observadores = new List<ITextWatcher>();
        IInputFilter[] _filtros = new IInputFilter[0];
        readonly Drawable[] _compostos = new Drawable[4];
        IOnEditorActionListener _acaoDoEditor;
        float _tamanhoDoTexto = 14 * Android.Host.Recursos.DensidadeDaFonte;

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        // Text
        public virtual string Text
        {
            get => _texto?.ToString() ?? "";
            set => SetText(value);
        }

        public ICharSequence TextFormatted
        {
            get => _texto;
            set => SetText(value, BufferType.Normal);
        }

        public IEditable EditableText => _texto as IEditable;

        public void SetText(string text) => SetText(text, BufferType.Normal);
        public void SetText(string text, BufferType type) => SetText(new Java.Lang.String(text ?? ""), type);
        public void SetText(int resid) => SetText(Android.Host.Recursos.Texto(resid));
        public void SetText(int resid, BufferType type) => SetText(Android.Host.Recursos.Texto(resid), type);
        public void SetText(char[] text, int start, int len) => SetText(new string(text, start, len));
        public void SetText(ICharSequence text) => SetText(text, BufferType.Normal);

        public virtual void SetText(ICharSequence text, BufferType type)
        {
            text ??= new Java.Lang.String("");
            foreach (var f in _filtros)
            {
                var saida = f.FilterFormatted(text, 0, text.Length(), new SpannableString(""), 0, 0);
                if (saida != null) text = saida;
            }
            TrocarTexto(Guardar(text, type));
        }

        // EditText keeps an editable copy; a plain TextView keeps the text as given (a Spannable one when asked).
        internal virtual ICharSequence Guardar(ICharSequence text, BufferType type)
        {
            if (type == BufferType.Editable) return new SpannableStringBuilder(text);
            if (type == BufferType.Spannable && !(text is ISpannable)) return new SpannableString(text);
            return text;
        }

        internal void TrocarTexto(ICharSequence novo)
        {
            var antigo = _texto;
            int antes = antigo?.Length() ?? 0, depois = novo.Length();
            foreach (var w in _observadores.ToArray()) w.BeforeTextChanged(antigo, 0, antes, depois);
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(antigo, 0, antes, depois));
            _texto = novo;
            // The cursor is put at the end of the new text on every set, unlike Android's
            // EditText, which puts it at the start after setText.
            SelectionStart = SelectionEnd = depois;
            OnTextChanged(novo, 0, antes, depois);
            foreach (var w in _observadores.ToArray()) w.OnTextChanged(novo, 0, antes, depois);
            TextChanged?.Invoke(this, new TextChangedEventArgs(novo, 0, antes, depois));
            var editavel = novo as IEditable ?? new SpannableStringBuilder(novo);
            foreach (var w in _observadores.ToArray()) w.AfterTextChanged(editavel);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editavel));
            RequestLayout();
        }

        protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter) { }

        public void Append(string text) => Append(new Java.Lang.String(text ?? ""));
        public void Append(ICharSequence text)
        {
            // The watchers see start 0 and both lengths equal to the new length, because the
            // buffer has already changed, unlike Android, which reports only the inserted range.
            // Non-editable text is rebuilt as a plain buffer here, whereas Android first turns it
            // into an editable one.
            if (_texto is IEditable e) { e.Append(text); TrocarTexto(_texto); }
            else SetText(new Java.Lang.String(Text + text), BufferType.Normal);
        }

        public int Length() => _texto?.Length() ?? 0;
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public bool HasSelection => SelectionStart != SelectionEnd;
        internal void Selecionar(int inicio, int fim)
        {
            if (inicio < 0 || fim < 0 || inicio > Length() || fim > Length())
                throw new IndexOutOfBoundsException($"setSpan ({inicio} ... {fim}) ends beyond length {Length()}");
            SelectionStart = inicio; SelectionEnd = fim;
        }

        public void AddTextChangedListener(ITextWatcher watcher)
        {
            if (watcher != null) _observadores.Add(watcher);
        }

        public void RemoveTextChangedListener(ITextWatcher watcher) => _observadores.Remove(watcher);

        public void SetFilters(IInputFilter[] filters) => _filtros = filters ?? new IInputFilter[0];
        public IInputFilter[] GetFilters() => _filtros;

        // Hint and error
        public string Hint { get => HintFormatted?.ToString(); set => HintFormatted = value == null ? null : new Java.Lang.String(value); }
        public ICharSequence HintFormatted { get; set; }
        public void SetHint(int resid) => Hint = Android.Host.Recursos.Texto(resid);
        public string Error { get => ErrorFormatted?.ToString(); set => ErrorFormatted = value == null ? null : new Java.Lang.String(value); }
        public ICharSequence ErrorFormatted { get; set; }
        /// <summary>
        /// The icon is ignored here, and the error is only stored, unlike Android, which shows it
        /// in a popup next to the field.
        /// </summary>
        public void SetError(string error, Drawable icon) => Error = error;
        public void SetError(ICharSequence error, Drawable icon) => ErrorFormatted = error;

        // Editor
        public virtual InputTypes InputType { get; set; }
        public void SetRawInputType(InputTypes type) => InputType = type;
        public virtual IKeyListener KeyListener { get; set; }
        public virtual IMovementMethod MovementMethod { get; set; }
        public ImeAction ImeOptions { get; set; }
        /// <summary>
        /// This sets ImeOptions here, unlike Android, which keeps the label and action id apart
        /// from the IME options.
        /// </summary>
        public void SetImeActionLabel(ICharSequence label, ImeAction actionId) => ImeOptions = actionId;
        public void SetImeActionLabel(string label, ImeAction actionId) => ImeOptions = actionId;
        public void SetOnEditorActionListener(IOnEditorActionListener l) => _acaoDoEditor = l;

        /// <summary>The device presses the keyboard's action key (Done, Search, Next...).</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            if (_acaoDoEditor != null && _acaoDoEditor.OnEditorAction(this, actionCode, null)) return;
            if (EditorAction != null)
            {
                var args = new EditorActionEventArgs(true, actionCode, null);
                EditorAction(this, args);
                if (args.Handled) return;
            }
            // This clears focus on Done and does nothing on Next or Previous, unlike Android,
            // which hides the soft keyboard on Done and moves focus on Next and Previous.
            if (actionCode == ImeAction.Done) ClearFocus();
        }

        // Appearance
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public ColorStateList TextColors { get; private set; } = ColorStateList.ValueOf(Color.Black);
        public int CurrentTextColor => TextColors?.DefaultColor ?? 0;
        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => TextColors = colors ?? throw new NullPointerException();
        public ColorStateList HintTextColors { get; private set; }
        public void SetHintTextColor(Color color) => HintTextColors = ColorStateList.ValueOf(color);
        public void SetHintTextColor(ColorStateList colors) => HintTextColors = colors;
        /// <summary>
        /// Empty body here, so link colours never change, unlike Android.
        /// </summary>
        public void SetLinkTextColor(Color color) { }

        /// <summary>The size in pixels; set in sp, as Android's setTextSize(float).</summary>
        public float TextSize
        {
            get => _tamanhoDoTexto;
            set => SetTextSize(ComplexUnitType.Sp, value);
        }
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            // Every unit other than px and sp, including pt, in and mm, is scaled like dp here.
            // Android converts those three from physical sizes.
            _tamanhoDoTexto = unit switch
            {
                ComplexUnitType.Px => size,
                ComplexUnitType.Sp => size * Android.Host.Recursos.DensidadeDaFonte,
                _ => size * Android.Host.Recursos.Densidade
            };
            RequestLayout();
        }

        public Typeface Typeface { get; set; }
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public PaintFlags PaintFlags { get; set; }
        public TextUtils.TruncateAt? Ellipsize { get; set; }
        public bool AllCaps { get; private set; }
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;

        // Reads the textColor / textSize / textStyle of a text appearance style.
        public void SetTextAppearance(int resId)
        {
            // Only a textColor written as a # colour and a textSize take effect here. Android also
            // applies colour state lists, textStyle and the other attributes of the style.
            var itens = Android.Host.Recursos.ItensDoEstilo(resId);
            if (itens == null) return;
            foreach (var item in itens)
            {
                var nome = item.Key.StartsWith("android:") ? item.Key.Substring(8) : item.Key;
                var valor = Android.Host.Recursos.Resolver(item.Value);
                if (string.IsNullOrEmpty(valor)) continue;
                if (nome == "textColor" && valor.StartsWith("#")) SetTextColor(Color.ParseColor(valor));
                else if (nome == "textSize") SetTextSize(ComplexUnitType.Px, Android.Host.Recursos.DimensaoDoTexto(valor));
            }
        }
        public void SetTextAppearance(Context context, int resId) => SetTextAppearance(resId);

        // Lines
        public int MaxLines { get; private set; } = int.MaxValue;
        public int MinLines { get; private set; }
        /// <summary>
        /// This counts newline-separated lines and ignores wrapping, so "a\nb" gives 2 at any
        /// width. An empty text gives 1. Android counts the lines of the laid-out text.
        /// </summary>
        public int LineCount => Math.Max(1, Text.Split('\n').Length);
        public int LineHeight => (int)Math.Round(_tamanhoDoTexto * 1.2f);
        public void SetMaxLines(int maxLines) { MaxLines = maxLines; RequestLayout(); }
        public void SetMinLines(int minLines) { MinLines = minLines; RequestLayout(); }
        public void SetLines(int lines) { MaxLines = MinLines = lines; RequestLayout(); }
        public void SetSingleLine() => SetSingleLine(true);
        public void SetSingleLine(bool singleLine)
        {
            SingleLine = singleLine;
            if (singleLine) SetLines(1); else SetMaxLines(int.MaxValue);
        }
        public bool SingleLine { get; private set; }
        public void SetHorizontallyScrolling(bool whether) => HorizontallyScrolling = whether;
        public bool HorizontallyScrolling { get; private set; }
        public int MaxEms { get; set; }
        public int MaxWidth { get; set; }
        public void SetMaxWidth(int maxPixels) => MaxWidth = maxPixels;

        public new Layout Layout => new DynamicLayout(_texto ?? new Java.Lang.String(""), new TextPaint(), Math.Max(0, Width), Layout.Alignment.AlignNormal, 1f, 0f, false);

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int linhas = Math.Max(MinLines, Math.Min(MaxLines, LineCount));
            int altura = linhas * LineHeight + PaddingTop + PaddingBottom;
            // Width is estimated at 0.55 of the text size per character of the longest line, so 10
            // characters at 14 px give 77 px plus padding. Android measures the glyphs instead.
            int largura = (int)Math.Round(Text.Split('\n').Max(l => l.Length) * _tamanhoDoTexto * 0.55f) + PaddingLeft + PaddingRight;
            SetMeasuredDimension(ResolveSize(Math.Max(largura, MinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(altura, MinimumHeight), heightMeasureSpec));
        }

        // Compound drawables
        public Drawable[] GetCompoundDrawables() => (Drawable[])_compostos.Clone();
        public Drawable[] GetCompoundDrawablesRelative() => GetCompoundDrawables();
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            _compostos[0] = left; _compostos[1] = top; _compostos[2] = right; _compostos[3] = bottom;
            RequestLayout();
        }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            foreach (var d in new[] { left, top, right, bottom })
                d?.SetBounds(0, 0, d.IntrinsicWidth, d.IntrinsicHeight);
            SetCompoundDrawables(left, top, right, bottom);
        }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
            => SetCompoundDrawablesWithIntrinsicBounds(Desenho(left), Desenho(top), Desenho(right), Desenho(bottom));
        /// <summary>
        /// Start is always taken as left and end as right here, unlike Android, which swaps them in
        /// right-to-left layouts.
        /// </summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom)
            => SetCompoundDrawablesWithIntrinsicBounds(start, top, end, bottom);
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
            => SetCompoundDrawablesWithIntrinsicBounds(start, top, end, bottom);
        Drawable Desenho(int id) => id == 0 ? null : Drawable.DoRecurso(Context, id);
        public int CompoundDrawablePadding { get; set; }
        public int TotalPaddingLeft => PaddingLeft + (_compostos[0] == null ? 0 : _compostos[0].Bounds.Width() + CompoundDrawablePadding);
        public int TotalPaddingRight => PaddingRight + (_compostos[2] == null ? 0 : _compostos[2].Bounds.Width() + CompoundDrawablePadding);
        public int TotalPaddingTop => PaddingTop + (_compostos[1] == null ? 0 : _compostos[1].Bounds.Height() + CompoundDrawablePadding);
        public int TotalPaddingBottom => PaddingBottom + (_compostos[3] == null ? 0 : _compostos[3].Bounds.Height() + CompoundDrawablePadding);

        public override string ToString() => $"{base.ToString()} \"{Text}\"";

        public sealed class BufferType : Java.Lang.Object
        {
            readonly string _nome;
            BufferType(string nome) { _nome = nome; }
            public static BufferType Normal { get; } = new BufferType("NORMAL");
            public static BufferType Spannable { get; } = new BufferType("SPANNABLE");
            public static BufferType Editable { get; } = new BufferType("EDITABLE");
            public override string ToString() => _nome;
        }

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled; ActionId = actionId; Event = e;
            }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }
}
