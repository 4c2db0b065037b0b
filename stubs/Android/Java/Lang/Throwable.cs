// Stand-in for Java.Lang.Throwable and the Java exceptions the app catches or throws (Mono.Android): .NET exceptions with a handle.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Throwable : System.Exception, IJavaObject
    {
        readonly Object par = new Object();

        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, Throwable cause) : base(message, cause) { }
        public Throwable(Throwable cause) : base(cause?.ToString(), cause) { }
        /// <summary>
        /// Ignores both arguments here, unlike Mono.Android, where this constructor wraps the
        /// existing Java object that the handle refers to.
        /// </summary>
        protected Throwable(IntPtr javaReference, JniHandleOwnership transfer) { }

        public IntPtr Handle => par.Handle;
        public virtual string LocalizedMessage => Message;
        public Throwable Cause => InnerException as Throwable;

        /// <summary>
        /// Any other exception becomes a new Throwable holding only its message, with no inner
        /// exception; Mono.Android wraps the exception itself in a proxy throwable.
        /// </summary>
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, null);

        public void Dispose() => par.Dispose();
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, Throwable cause) : base(message, cause) { }
        public Exception(Throwable cause) : base(cause) { }
        protected Exception(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(string message, Throwable cause) : base(message, cause) { }
        protected RuntimeException(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException() { }
        public UnsupportedOperationException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException() { }
        public IndexOutOfBoundsException(string message) : base(message) { }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException() { }
        public SecurityException(string message) : base(message) { }
    }
}
