/*
 * Converts a TimeSpan to a whole number of nanoseconds.
 */
using System;

namespace Core.Infraestrutura
{
    public static class TimeSpan_Conversions
    {
        const Int32 NanosecondsPerSeconds = 1_000_000_000;

        public static Int64 Nanoseconds(this TimeSpan @this)
        {
            // TotalSeconds is a double multiplied by 1e9, then rounded by Convert.ToInt64. For
            // example, 1.5 ms gives 0.0015 × 1e9 = 1,500,000.
            return Convert.ToInt64(@this.TotalSeconds * NanosecondsPerSeconds);
        }
    }
}
