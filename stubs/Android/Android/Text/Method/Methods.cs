// Stand-in for Android.Text.Method (Mono.Android): key listeners (DigitsKeyListener filters the characters a field
// accepts) and movement methods (LinkMovementMethod makes a TextView's links clickable).
using System;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android.Text.Method
{
    public interface IKeyListener : IJavaObject
    {
        InputTypes InputType { get; }
    }

    public interface IMovementMethod : IJavaObject
    {
        bool CanSelectArbitrarily();
    }

    public abstract class NumberKeyListener : Java.Lang.Object, IKeyListener, IInputFilter
    {
        protected abstract char[] GetAcceptedChars();
        public abstract InputTypes InputType { get; }

        /// <summary>Drops the characters the listener doesn't accept.</summary>
        public virtual ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var aceitos = GetAcceptedChars();
            var trecho = source.ToString().Substring(start, end - start);
            if (trecho.All(c => aceitos.Contains(c))) return null;
            // The kept characters come back as a plain string, losing the source's spans, which
            // Android's filter keeps.
            return new Java.Lang.String(new string(trecho.Where(c => aceitos.Contains(c)).ToArray()));
        }
    }

    /// <summary>
    /// FilterFormatted is not overridden here, so signs and points may sit anywhere and repeat as
    /// long as each character is accepted; Android's DigitsKeyListener also keeps a sign only at
    /// the start and one decimal point.
    /// </summary>
    public class DigitsKeyListener : NumberKeyListener
    {
        readonly char[] _aceitos;
        readonly InputTypes _tipo;

        public DigitsKeyListener() : this(false, false) { }
        public DigitsKeyListener(bool sign, bool @decimal)
        {
            _aceitos = ("0123456789" + (sign ? "-+" : "") + (@decimal ? "." : "")).ToCharArray();
            _tipo = InputTypes.ClassNumber | (sign ? InputTypes.NumberFlagSigned : 0) | (@decimal ? InputTypes.NumberFlagDecimal : 0);
        }
        DigitsKeyListener(string accepted)
        {
            _aceitos = accepted.ToCharArray();
            _tipo = InputTypes.ClassNumber | (accepted.Contains('-') ? InputTypes.NumberFlagSigned : 0) | (accepted.Contains('.') || accepted.Contains(',') ? InputTypes.NumberFlagDecimal : 0);
        }

        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);
        public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => new DigitsKeyListener(sign, @decimal);
        public static DigitsKeyListener GetInstance() => new DigitsKeyListener();
        protected override char[] GetAcceptedChars() => _aceitos;
        public override InputTypes InputType => _tipo;
    }

    /// <summary>The plain text keyboard listener (any character).</summary>
    public class TextKeyListener : Java.Lang.Object, IKeyListener
    {
        static TextKeyListener _instancia;
        public TextKeyListener(Capitalize cap, bool autotext) { Capitalizacao = cap; }
        public static TextKeyListener Instance => _instancia ??= new TextKeyListener(Capitalize.None, false);
        public static TextKeyListener GetInstance() => Instance;
        public Capitalize Capitalizacao { get; }
        public InputTypes InputType => InputTypes.ClassText | (Capitalizacao == Capitalize.Sentences ? InputTypes.TextFlagCapSentences
            : Capitalizacao == Capitalize.Words ? InputTypes.TextFlagCapWords : Capitalizacao == Capitalize.Characters ? InputTypes.TextFlagCapCharacters : 0);

        public enum Capitalize { None = 0, Sentences = 1, Words = 2, Characters = 3 }
    }

    public class BaseMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public virtual bool CanSelectArbitrarily() => false;
        public virtual bool OnTouchEvent(Android.Widget.TextView widget, ISpannable buffer, MotionEvent e) => false;
    }

    public class ScrollingMovementMethod : BaseMovementMethod
    {
        static ScrollingMovementMethod _instancia;
        public static IMovementMethod Instance => _instancia ??= new ScrollingMovementMethod();
        public static IMovementMethod GetInstance() => Instance;
    }

    /// <summary>A tap on a ClickableSpan of the text clicks it.</summary>
    public class LinkMovementMethod : ScrollingMovementMethod
    {
        static LinkMovementMethod _instancia;
        public static new IMovementMethod Instance => _instancia ??= new LinkMovementMethod();
        public static new IMovementMethod GetInstance() => Instance;
        public override bool CanSelectArbitrarily() => true;

        /// <summary>Clicks the link spans under the offset of the text the device taps.</summary>
        public bool ClicarEm(View widget, ISpanned texto, int deslocamento)
        {
            var links = texto.GetSpans(deslocamento, deslocamento, Class.FromType(typeof(Android.Text.Style.ClickableSpan)));
            // Every ClickableSpan at the offset is clicked; Android's LinkMovementMethod clicks
            // only the first, from OnTouchEvent on finger up.
            foreach (Android.Text.Style.ClickableSpan link in links) link.OnClick(widget);
            return links.Length > 0;
        }
    }
}
