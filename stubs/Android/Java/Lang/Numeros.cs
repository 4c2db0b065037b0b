// Stand-in for Java.Lang.Number and its boxes Integer, Long, Double, Float, Boolean (Mono.Android): boxed values.
using System;

namespace Java.Lang
{
    /// <summary>A boxed value: Xamarin's boxes are IConvertible, so Convert.ToBoolean(obj), Convert.ToInt32(obj)... read it.</summary>
    public abstract class Caixa : Object, IConvertible
    {
        protected abstract IConvertible V { get; }

        TypeCode IConvertible.GetTypeCode() => V.GetTypeCode();
        bool IConvertible.ToBoolean(IFormatProvider p) => V.ToBoolean(p);
        byte IConvertible.ToByte(IFormatProvider p) => V.ToByte(p);
        char IConvertible.ToChar(IFormatProvider p) => V.ToChar(p);
        DateTime IConvertible.ToDateTime(IFormatProvider p) => V.ToDateTime(p);
        decimal IConvertible.ToDecimal(IFormatProvider p) => V.ToDecimal(p);
        double IConvertible.ToDouble(IFormatProvider p) => V.ToDouble(p);
        short IConvertible.ToInt16(IFormatProvider p) => V.ToInt16(p);
        int IConvertible.ToInt32(IFormatProvider p) => V.ToInt32(p);
        long IConvertible.ToInt64(IFormatProvider p) => V.ToInt64(p);
        sbyte IConvertible.ToSByte(IFormatProvider p) => V.ToSByte(p);
        float IConvertible.ToSingle(IFormatProvider p) => V.ToSingle(p);
        string IConvertible.ToString(IFormatProvider p) => V.ToString(p);
        object IConvertible.ToType(Type t, IFormatProvider p) => V.ToType(t, p);
        ushort IConvertible.ToUInt16(IFormatProvider p) => V.ToUInt16(p);
        uint IConvertible.ToUInt32(IFormatProvider p) => V.ToUInt32(p);
        ulong IConvertible.ToUInt64(IFormatProvider p) => V.ToUInt64(p);
    }

    public abstract class Number : Caixa
    {
        public abstract int IntValue();
        public abstract long LongValue();
        public abstract double DoubleValue();
        public virtual float FloatValue() => (float)DoubleValue();

        protected override IConvertible V => this is Integer ? IntValue() : this is Long ? LongValue() : this is Float ? FloatValue() : (IConvertible)DoubleValue();
    }

    public sealed class Integer : Number
    {
        readonly int valor;
        public Integer(int valor) { this.valor = valor; }
        /// <summary>
        /// A new box each call; Java returns the same cached instance for values from -128 to 127.
        /// </summary>
        public static Integer ValueOf(int i) => new Integer(i);
        /// <summary>
        /// int.Parse accepts leading and trailing spaces and throws FormatException, while Java's
        /// parseInt rejects spaces and throws NumberFormatException.
        /// </summary>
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
        /// <summary>
        /// Whole values print without a decimal part, so 1.0 gives "1" here where Java gives "1.0";
        /// large values also lack Java's "E" form.
        /// </summary>
        public override string ToString() => valor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// 0.0 and -0.0 are equal here, unlike Java's Double.equals, which tells them apart.
        /// </summary>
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
        /// <summary>
        /// As with Double, 1.0f prints as "1" rather than Java's "1.0".
        /// </summary>
        public override string ToString() => valor.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Float outro && outro.valor.Equals(valor);
        public override int GetHashCode() => valor.GetHashCode();
    }

    public sealed class Boolean : Caixa
    {
        readonly bool valor;
        protected override IConvertible V => valor;

        public Boolean(bool valor) { this.valor = valor; }
        public static Boolean True { get; } = new Boolean(true);
        public static Boolean False { get; } = new Boolean(false);
        public bool BooleanValue() => valor;
        public override string ToString() => valor ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean outro && outro.valor == valor;
        public override int GetHashCode() => valor.GetHashCode();
    }
}
