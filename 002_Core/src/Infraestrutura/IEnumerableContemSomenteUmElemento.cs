/*
 * Count enumerates the whole sequence, and the result is true only for exactly one element, so an
 * empty sequence gives false.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Infraestrutura
{
    public static class IEnumerableContemSomenteUmElemento
    {
        public static bool ContemSomenteUmElemento<T>(this IEnumerable<T> @this)
            => @this.Count() == 1;
    }
}
