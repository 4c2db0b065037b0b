/*
 * Unwraps a .NET value held in a Java object by reading its public Instance property through
 * reflection.
 */
using SystemGenerics = System.Collections.Generic;

namespace App.Droid.Extensions
{
    public static class JavaLangObject_Cast
    {
        public static T Cast<T>(this Java.Lang.Object @this) where T : class
        {
            var propInfo = @this.GetType().GetProperty("Instance");
            // If there is no Instance property, the result is null. A value of another type also
            // gives null, through the as cast.
            return propInfo == null ? null : propInfo.GetValue(@this, null) as T;
        }

        public static T? CastStruct<T>(this Java.Lang.Object @this) where T : struct
        {
            var propInfo = @this.GetType().GetProperty("Instance");
            // Here a value of the wrong type, or a null value, throws on the unboxing cast instead
            // of giving null.
            return propInfo == null ? (T?)null : (T)propInfo.GetValue(@this, null);
        }
    }
}
