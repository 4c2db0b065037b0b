using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Instructs the code analysis engine and compiler of the nullable flags to use
    /// for a section of code without the line by line decoration
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        /// <summary>
        /// Stores the default nullability flag for the annotated scope.
        /// </summary>
        public NullableContextAttribute(byte a)
        {
            Flag = a;
        }
    }
}
