// Stand-in for the Android.Text interfaces (Mono.Android): ISpanned, ISpannable, IEditable, ITextWatcher, IInputFilter,
// INoCopySpan, and the TextChanged / AfterTextChanged event args TextView raises.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
        int NextSpanTransition(int start, int limit, Class type);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable
    {
        IEditable Append(ICharSequence text);
        IEditable Append(ICharSequence text, int start, int end);
        IEditable Append(char text);
        void Clear();
        void ClearSpans();
        IEditable Delete(int st, int en);
        IEditable Insert(int where, ICharSequence text);
        IEditable Replace(int st, int en, ICharSequence text);
        IEditable Replace(int st, int en, ICharSequence source, int start, int end);
        IInputFilter[] GetFilters();
        void SetFilters(IInputFilter[] filters);
    }

    public static class IEditableExtensions
    {
        public static IEditable Append(this IEditable self, string text) => self.Append(new Java.Lang.String(text ?? ""));
        public static IEditable Insert(this IEditable self, int where, string text) => self.Insert(where, new Java.Lang.String(text ?? ""));
        public static IEditable Replace(this IEditable self, int st, int en, string text) => self.Replace(st, en, new Java.Lang.String(text ?? ""));
    }

    public interface ITextWatcher : INoCopySpan
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public interface INoCopySpan : IJavaObject { }

    public interface IInputFilter : IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount;
        }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    [Flags]
    public enum SpanTypes
    {
        Composing = 256, ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18,
        Intermediate = 512, MarkMark = 17, MarkPoint = 18, Paragraph = 51, PointMark = 33, PointMarkMask = 51, PointPoint = 34,
        PriorityShift = 16, Priority = 16711680, User = -16777216, UserShift = 24
    }
}
