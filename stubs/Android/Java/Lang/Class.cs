// Stand-in for Java.Lang.Class (Mono.Android): the Java class of a managed type, named after it (an int[]'s canonical name as Java's).
using System;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        Class(Type tipo) { Tipo = tipo; }

        /// <summary>The managed type this class stands for.</summary>
        public Type Tipo { get; }

        public string Name => Tipo.FullName;
        public string SimpleName => Tipo.Name;
        public string CanonicalName => Tipo == typeof(int[]) ? "int[]" : Tipo.FullName;

        public static Class FromType(Type type) => new Class(type ?? throw new ArgumentNullException(nameof(type)));

        public override string ToString() => "class " + Name;
        public override bool Equals(object obj) => obj is Class outra && outra.Tipo == Tipo;
        public override int GetHashCode() => Tipo.GetHashCode();
    }
}
