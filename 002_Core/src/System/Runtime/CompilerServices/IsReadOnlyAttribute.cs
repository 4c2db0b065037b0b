/*
 * Empty internal sealed attribute type with no members or usage restriction.
 */
using System;

namespace System.Runtime.CompilerServices
{
    internal sealed class IsReadOnlyAttribute : Attribute
    { }
}
