/*
 * Helpers that create a standalone SerializationInfo and list the names of the values stored in
 * one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Infraestrutura
{
    public static class SerializationInfoExtensions
    {
        /// <summary>
        /// Built for the SerializationInfo type itself with a FormatterConverter, so it works as a
        /// plain name-value store outside any formatter.
        /// </summary>
        public static SerializationInfo Make()
        {
            return new SerializationInfo(typeof(SerializationInfo), new FormatterConverter());
        }

        /// <summary>
        /// A lazy iterator. Names come out in the order the SerializationInfo enumerator yields
        /// them, only when the result is enumerated.
        /// </summary>
        public static IEnumerable<string> ObterChaves(this SerializationInfo @this)
        {
            var enumerator = @this.GetEnumerator();
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current.Name;
            }
        }
    }
}
