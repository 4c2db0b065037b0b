// Stand-in for Java.Lang.ICharSequence (Mono.Android) and its helpers: a readable run of characters.
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public static class ICharSequenceExtensions
    {
        public static string SubSequence(this ICharSequence self, int start, int end) => self.SubSequenceFormatted(start, end)?.ToString();
    }

}

namespace Android.Runtime
{
    public static class StringExtensions
    {
        public static Java.Lang.ICharSequence ToCharSequence(this string self) => self == null ? null : new Java.Lang.String(self);
    }
}
