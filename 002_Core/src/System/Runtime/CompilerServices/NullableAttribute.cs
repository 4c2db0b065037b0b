/*
 * Internal nullable-annotation attribute that holds a byte array of flags, built from one byte or
 * from a whole array.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class |
                    AttributeTargets.Event |
                    AttributeTargets.Field |
                    AttributeTargets.GenericParameter |
                    AttributeTargets.Parameter |
                    AttributeTargets.Property |
                    AttributeTargets.ReturnValue,
                    AllowMultiple = false,
                    Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte a)
        {
            // Wraps the single byte in a one-element array so that both constructors fill the same
            // field shape.
            NullableFlags = new[] { a };
        }

        public NullableAttribute(byte[] a) 
        {
            // Stores the given array reference as it is, without copying.
            NullableFlags = a;
        }
    }
}
