/*
 * Tells whether every character of a string is a digit.
 */
using System;
using System.Linq;

namespace Core.Infraestrutura
{
    public static class String_Digits
    {
        public static Boolean AllDigits(this String @this)
        {
            // Char.IsDigit accepts any Unicode decimal digit. All over an empty string is true, so
            // AnyNonDigit("") is false.
            return @this.All(Char.IsDigit);
        }

        public static Boolean AnyNonDigit(this String @this)
        {
            return !@this.AllDigits();
        }
    }
}
