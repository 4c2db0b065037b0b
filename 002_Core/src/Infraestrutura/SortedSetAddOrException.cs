/*
 * Adds to a SortedSet and turns a rejected add into an exception.
 */
using System;
using System.Collections.Generic;

namespace Core.Infraestrutura
{
    public static class SortedSetAddOrException
    {
        public static void AddOrException<T>(this SortedSet<T> @this, T item)
        {
            // Add returns false when the set's comparer finds an equal element, so duplicates are
            // judged by the comparer, not by Equals.
            if (@this.Add(item))
            {
                return;
            }
            
            throw new ArgumentException($"Item {item} is duplicated.");
        }
    }
}
