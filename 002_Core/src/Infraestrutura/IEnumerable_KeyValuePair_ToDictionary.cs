/*
 * Turns key-value pairs into a dictionary. A repeated key makes Enumerable.ToDictionary throw
 * ArgumentException.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Infraestrutura
{
    public static class IEnumerable_KeyValuePair_ToDictionary
    {
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> @this)
            => @this.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }
}
