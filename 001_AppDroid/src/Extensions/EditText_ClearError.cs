/*
 * Clears a field's error indicator by setting Error to null.
 */
using Android.Widget;

namespace App.Droid.Extensions
{
    public static class EditText_ClearError
    {
        public static void ClearError(this EditText @this)
            => @this.Error = null;
    }
}
