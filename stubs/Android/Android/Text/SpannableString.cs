// Stand-in for Android.Text.SpannableString / SpannedString / SpannableStringBuilder (Mono.Android): text with spans
// (colour, style, links, images) kept over ranges; the builder is also the IEditable behind an EditText.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Java.Lang;

namespace Android.Text
{
    public abstract class SpannableStringInternal : Java.Lang.Object, ISpannable
    {
        protected sealed class Marca
        {
            public Java.Lang.Object O; public int Inicio; public int Fim; public SpanTypes Flags;
        }

        protected string Texto;
        protected readonly List<Marca> Marcas = new List<Marca>();

        protected SpannableStringInternal(ICharSequence source)
        {
            Texto = source?.ToString() ?? "";
            if (source is SpannableStringInternal s)
                foreach (var m in s.Marcas)
                    if (!(m.O is INoCopySpan)) Marcas.Add(new Marca { O = m.O, Inicio = m.Inicio, Fim = m.Fim, Flags = m.Flags });
        }

        public char CharAt(int index) => Texto[index];
        public int Length() => Texto.Length;
        public ICharSequence SubSequenceFormatted(int start, int end)
        {
            var sub = new SpannableString(Texto.Substring(start, end - start));
            foreach (var m in Marcas.Where(m => m.Fim > start && m.Inicio < end || m.Inicio == start && m.Fim == start))
                sub.SetSpan(m.O, System.Math.Max(m.Inicio, start) - start, System.Math.Min(m.Fim, end) - start, m.Flags);
            return sub;
        }
        public override string ToString() => Texto;
        public IEnumerator<char> GetEnumerator() => Texto.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public virtual void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > Texto.Length || start > end)
                throw new IndexOutOfBoundsException($"setSpan ({start} ... {end}) ends beyond length {Texto.Length}");
            var m = Marcas.FirstOrDefault(x => x.O == what);
            if (m == null) Marcas.Add(new Marca { O = what, Inicio = start, Fim = end, Flags = flags });
            else { m.Inicio = start; m.Fim = end; m.Flags = flags; }
        }
        public virtual void RemoveSpan(Java.Lang.Object what) => Marcas.RemoveAll(x => x.O == what);

        /// <summary>
        /// Spans come back in the order they were first set; the Priority bits of their flags don't
        /// reorder them as they do on Android.
        /// </summary>
        public Java.Lang.Object[] GetSpans(int start, int end, Class type)
            => Marcas.Where(m => (type == null || type.Tipo.IsInstanceOfType(m.O)) && Sobrepoe(m, start, end)).Select(m => m.O).ToArray();
        public T[] GetSpans<T>(int start, int end) where T : Java.Lang.Object
            => Marcas.Where(m => m.O is T && Sobrepoe(m, start, end)).Select(m => (T)m.O).ToArray();
        static bool Sobrepoe(Marca m, int start, int end)
            => m.Inicio <= end && m.Fim >= start && (m.Inicio == m.Fim || start == end || (m.Inicio != end && m.Fim != start));
        public int GetSpanStart(Java.Lang.Object tag) => Marcas.FirstOrDefault(m => m.O == tag)?.Inicio ?? -1;
        public int GetSpanEnd(Java.Lang.Object tag) => Marcas.FirstOrDefault(m => m.O == tag)?.Fim ?? -1;
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => Marcas.FirstOrDefault(m => m.O == tag)?.Flags ?? 0;
        public int NextSpanTransition(int start, int limit, Class type)
        {
            foreach (var m in Marcas.Where(m => type == null || type.Tipo.IsInstanceOfType(m.O)))
            {
                if (m.Inicio > start && m.Inicio < limit) limit = m.Inicio;
                if (m.Fim > start && m.Fim < limit) limit = m.Fim;
            }
            return limit;
        }
    }

    public class SpannableString : SpannableStringInternal
    {
        public SpannableString(string source) : base(new Java.Lang.String(source ?? "")) { }
        public SpannableString(ICharSequence source) : base(source) { }
        public static SpannableString ValueOf(ICharSequence source) => source as SpannableString ?? new SpannableString(source);
    }

    public sealed class SpannedString : SpannableStringInternal, ISpanned
    {
        public SpannedString(ICharSequence source) : base(source) { }
        public SpannedString(string source) : base(new Java.Lang.String(source ?? "")) { }
        /// <summary>
        /// On Android SpannedString is not ISpannable and has no SetSpan or RemoveSpan; here both
        /// exist and throw.
        /// </summary>
        public override void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => throw new UnsupportedOperationException();
        public override void RemoveSpan(Java.Lang.Object what) => throw new UnsupportedOperationException();
    }

    public class SpannableStringBuilder : SpannableStringInternal, IEditable
    {
        IInputFilter[] _filtros = new IInputFilter[0];

        public SpannableStringBuilder() : base(null) { }
        public SpannableStringBuilder(string text) : base(new Java.Lang.String(text ?? "")) { }
        public SpannableStringBuilder(ICharSequence text) : base(text) { }

        public IInputFilter[] GetFilters() => _filtros;
        public void SetFilters(IInputFilter[] filters) => _filtros = filters ?? new IInputFilter[0];

        public SpannableStringBuilder Append(string text) => (SpannableStringBuilder)Replace(Texto.Length, Texto.Length, new Java.Lang.String(text ?? ""));
        public SpannableStringBuilder Append(string text, Java.Lang.Object what, SpanTypes flags) => Append(new Java.Lang.String(text ?? ""), what, flags);
        public SpannableStringBuilder Append(ICharSequence text, Java.Lang.Object what, SpanTypes flags)
        {
            int inicio = Texto.Length;
            Replace(inicio, inicio, text);
            SetSpan(what, inicio, Texto.Length, flags);
            return this;
        }
        public IEditable Append(ICharSequence text) => Replace(Texto.Length, Texto.Length, text);
        public IEditable Append(ICharSequence text, int start, int end) => Replace(Texto.Length, Texto.Length, text, start, end);
        public IEditable Append(char text) => Replace(Texto.Length, Texto.Length, new Java.Lang.String(text.ToString()));
        public void Clear() => Replace(0, Texto.Length, new Java.Lang.String(""));
        public void ClearSpans() => Marcas.Clear();
        public IEditable Delete(int st, int en) => Replace(st, en, new Java.Lang.String(""));
        public IEditable Insert(int where, ICharSequence text) => Replace(where, where, text);
        public IEditable Replace(int st, int en, ICharSequence text) => Replace(st, en, text, 0, text?.Length() ?? 0);

        /// <summary>Replaces [st, en) by source[start, end) after the input filters, moving the spans after the change.</summary>
        public virtual IEditable Replace(int st, int en, ICharSequence source, int start, int end)
        {
            ICharSequence novo = source == null ? new Java.Lang.String("") : source.SubSequenceFormatted(start, end);
            foreach (var f in _filtros)
            {
                var filtrado = f.FilterFormatted(novo, 0, novo.Length(), this, st, en);
                if (filtrado != null) novo = filtrado;
            }
            var texto = novo.ToString();
            // No TextWatcher or SpanWatcher spans are called around the change, as Android's
            // builder does, and a range beyond the text throws ArgumentOutOfRangeException from
            // Substring rather than IndexOutOfBoundsException.
            Texto = Texto.Substring(0, st) + texto + Texto.Substring(en);
            int delta = texto.Length - (en - st);
            // Span flags are not read: an edge at or after en moves by delta, so text inserted at
            // a span's start falls outside it and text inserted at its end falls inside, whatever
            // the flags. For example, span [2,4) with "xy" inserted at 2 becomes [4,6), and with
            // "xy" inserted at 4 becomes [2,6). Android keeps mark edges in place.
            foreach (var m in Marcas.ToArray())
            {
                if (m.Inicio >= en) m.Inicio += delta; else if (m.Inicio > st) m.Inicio = st;
                if (m.Fim >= en) m.Fim += delta; else if (m.Fim > st) m.Fim = st + texto.Length;
            }
            if (novo is SpannableStringInternal spans)
                foreach (var o in spans.GetSpans(0, texto.Length, null))
                    SetSpan(o, st + spans.GetSpanStart(o), st + spans.GetSpanEnd(o), spans.GetSpanFlags(o));
            return this;
        }
    }

    public static class Selection
    {
        sealed class Marcador : Java.Lang.Object, INoCopySpan { }
        static readonly Marcador Inicio = new Marcador(), Fim = new Marcador();

        public static int GetSelectionStart(ICharSequence text) => (text as ISpanned)?.GetSpanStart(Inicio) ?? -1;
        public static int GetSelectionEnd(ICharSequence text) => (text as ISpanned)?.GetSpanStart(Fim) ?? -1;
        public static void SetSelection(ISpannable text, int start, int stop)
        {
            text.SetSpan(Inicio, start, start, SpanTypes.PointPoint);
            text.SetSpan(Fim, stop, stop, SpanTypes.PointPoint);
        }
        public static void SetSelection(ISpannable text, int index) => SetSelection(text, index, index);
        public static void SelectAll(ISpannable text) => SetSelection(text, 0, text.Length());
        public static void RemoveSelection(ISpannable text)
        {
            text.RemoveSpan(Inicio);
            text.RemoveSpan(Fim);
        }
    }
}
