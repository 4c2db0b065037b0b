/*
 * Memoizes results of calls in a process-wide bag, keyed by a string plus an argument list. Get
 * returns a stored value when one matches, and otherwise runs the delegate and stores its result.
 * Clear drops entries either all at once or by key or group name. Both forms of Clear swap in a
 * fresh bag with Interlocked.Exchange, so readers keep iterating the old bag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Core.Infraestrutura.Utils
{
    public static class Cached
    {
        private static ConcurrentBag<CachedItem> _items = new ConcurrentBag<CachedItem>();

        public static bool Enabled = true;

        public static T Get<T>(string key, List<object> args, Func<T> action, string group = null)
        {
            // When the cache is disabled, the delegate runs on every call and nothing is stored.
            if (!Enabled)
                return action();

            CachedItem cachedItem = GetCachedItem(key, args);

            // The cast throws if the same key and arguments were first cached under a different
            // type.
            if (cachedItem != null)
                return (T)cachedItem.ReturnValue;

            var returnValue = action();

            _items.Add(new CachedItem(key, args, returnValue, group));
            return returnValue;
        }

        public static void Clear()
        {
            Interlocked.Exchange(ref _items, new ConcurrentBag<CachedItem>());
        }

        public static void Clear(string keyOrGroup)
        {
            // This removes entries whose key or group equals the argument. Passing null also
            // removes every entry stored without a group.
            var newCachedItems = new ConcurrentBag<CachedItem>(_items.Where(m => m.Key != keyOrGroup && m.Group != keyOrGroup));

            Interlocked.Exchange(ref _items, newCachedItems);
        }

        public static int Count()
        {
            return _items.Count;
        }

        private static CachedItem GetCachedItem(string key, IEnumerable<object> args)
        {
            // Arguments match element by element in order using Equals, so the list [1, "a"]
            // matches only another [1, "a"].
            return _items.FirstOrDefault(it => it.Key == key && it.Args.SequenceEqual(args));
        }
    }
}
