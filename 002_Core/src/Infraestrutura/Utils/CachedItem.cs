/*
 * Holds one immutable cache entry: the lookup key, the argument list, the stored result and an
 * optional group name used by Cached.Clear. The list is kept by reference, not copied.
 */
using System.Collections.Generic;

namespace Core.Infraestrutura.Utils
{
    public class CachedItem
    {
        public string Key { get; }
        public List<object> Args { get; }
        public object ReturnValue { get; }
        public string Group { get; }

        public CachedItem(string key, List<object> args, object returnValue, string group)
        {
            Key = key;
            Args = args;
            ReturnValue = returnValue;
            Group = group;
        }
    }
}
