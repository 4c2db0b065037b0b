/*
 * True for an empty sequence, since Any stops at the first element.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Infraestrutura
{
    public static class IEnumerable_None
    {
        public static bool None<T>(this IEnumerable<T> @this)
            => !@this.Any();
    }
}
