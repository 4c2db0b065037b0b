using System;
using System.Collections.Generic;

namespace Core.Infraestrutura
{
    /// <summary>
    /// Cache of values by key whose values that are IDisposable are disposed when it is purged, so a cache of bitmaps
    /// frees them. Its callers only purge it.
    /// </summary>
    public class LRUCache<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _itens = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Empties the cache, disposing every value.
        /// </summary>
        public void Purge()
        {
            lock (_itens)
            {
                foreach (var valor in _itens.Values)
                    (valor as IDisposable)?.Dispose();
                _itens.Clear();
            }
        }
    }
}
