// Stand-in for Java.Lang.String (Mono.Android): an immutable .NET string seen as an ICharSequence.
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public sealed class String : Object, ICharSequence
    {
        readonly string valor;

        public String() : this("") { }
        public String(string valor) { this.valor = valor ?? ""; }
        public String(char[] valor) { this.valor = new string(valor); }

        public char CharAt(int index) => valor[index];
        public int Length() => valor.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(valor.Substring(start, end - start));
        public bool IsEmpty => valor.Length == 0;

        public IEnumerator<char> GetEnumerator() => valor.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => valor;
        public override bool Equals(object obj) => obj is String outra ? outra.valor == valor : obj is string texto && texto == valor;
        public override int GetHashCode() => valor.GetHashCode();

        public static explicit operator string(String s) => s?.valor;
    }
}
