// Stand-in for Java.Lang.Number and its boxes Integer, Long, Double, Float, Boolean (Mono.Android): boxed values.
using System;

namespace Java.Lang
{
    public abstract class Number : Object
    {
        public abstract int IntValue();
        public abstract long LongValue();
        public abstract double DoubleValue();
        public virtual float FloatValue() => (float)DoubleValue();
    }

    public sealed class Integer : Number
    {
        readonly int valor;
        public Integer(int valor) { this.valor = valor; }
        public static Integer ValueOf(int i) => new Integer(i);
        public static int ParseInt(string s) => int.Parse(s);
        public override int IntValue() => valor;
        public override long LongValue() => valor;
        public override double DoubleValue() => valor;
        public override string ToString() => valor.ToString();
        public override bool Equals(object obj) => obj is Integer outro && outro.valor == valor;
        public override int GetHashCode() => valor;
    }

    public sealed class Long : Number
    {
        readonly long valor;
        public Long(long valor) { this.valor = valor; }
        public static Long ValueOf(long l) => new Long(l);
        public override int IntValue() => (int)valor;
        public override long LongValue() => valor;
        public override double DoubleValue() => valor;
        public override string ToString() => valor.ToString();
        public override bool Equals(object obj) => obj is Long outro && outro.valor == valor;
        public override int GetHashCode() => valor.GetHashCode();
    }

    public sealed class Double : Number
    {
        readonly double valor;
        public Double(double valor) { this.valor = valor; }
        public static Double ValueOf(double d) => new Double(d);
        public override int IntValue() => (int)valor;
        public override long LongValue() => (long)valor;
        public override double DoubleValue() => valor;
        public override string ToString() => valor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Double outro && outro.valor.Equals(valor);
        public override int GetHashCode() => valor.GetHashCode();
    }

    public sealed class Float : Number
    {
        readonly float valor;
        public Float(float valor) { this.valor = valor; }
        public override int IntValue() => (int)valor;
        public override long LongValue() => (long)valor;
        public override double DoubleValue() => valor;
        public override float FloatValue() => valor;
        public override string ToString() => valor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Float outro && outro.valor.Equals(valor);
        public override int GetHashCode() => valor.GetHashCode();
    }

    public sealed class Boolean : Object
    {
        readonly bool valor;
        public Boolean(bool valor) { this.valor = valor; }
        public static Boolean True { get; } = new Boolean(true);
        public static Boolean False { get; } = new Boolean(false);
        public bool BooleanValue() => valor;
        public override string ToString() => valor ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean outro && outro.valor == valor;
        public override int GetHashCode() => valor.GetHashCode();
    }
}
