// Stand-in for Java.Lang.Object (Mono.Android): the base of every bound Java class; its Handle is a number given per instance.
using System;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// ToString isn't overridden, so an instance prints its .NET type name, while Mono.Android's
    /// Object calls Java's toString.
    /// </summary>
    public class Object : IJavaObject
    {
        static long proximoHandle;

        IntPtr handle;

        public Object()
        {
            handle = new IntPtr(Interlocked.Increment(ref proximoHandle));
        }

        protected Object(IntPtr handle, JniHandleOwnership transfer)
        {
            this.handle = handle != IntPtr.Zero ? handle : new IntPtr(Interlocked.Increment(ref proximoHandle));
        }

        public IntPtr Handle => handle;

        public bool IsDisposed { get; private set; }

        public virtual Class Class => Class.FromType(GetType());

        public void Dispose()
        {
            if (IsDisposed) return;
            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        public virtual Java.Lang.String ToJavaString() => new Java.Lang.String(ToString());

        public static implicit operator Object(string valor) => valor == null ? null : new Java.Lang.String(valor);
        public static implicit operator Object(int valor) => new Integer(valor);
        public static implicit operator Object(long valor) => new Long(valor);
        public static implicit operator Object(double valor) => new Java.Lang.Double(valor);
        public static implicit operator Object(bool valor) => new Java.Lang.Boolean(valor);

        public static explicit operator string(Object valor) => valor?.ToString();
        public static explicit operator int(Object valor) => ((Number)valor).IntValue();
        public static explicit operator long(Object valor) => ((Number)valor).LongValue();
        public static explicit operator double(Object valor) => ((Number)valor).DoubleValue();
        public static explicit operator bool(Object valor) => ((Java.Lang.Boolean)valor).BooleanValue();
    }
}
