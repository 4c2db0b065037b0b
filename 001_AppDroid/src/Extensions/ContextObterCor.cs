/*
 * Reads colour resources from a Context. ObterCor returns a Color value through ContextCompat, and
 * ObterCorHex returns the resource's string value.
 */
using Android.Content;
using AndroidX.Core.Content;

namespace App.Droid.Extensions
{
    public static class ContextObterCor
    {
        public static Android.Graphics.Color ObterCor(this Context @this, int id)
            => new Android.Graphics.Color(ContextCompat.GetColor(@this, id));

        public static string ObterCorHex(this Context context, int id)
        {
            // Without Resources, the method falls back to black.
            if (context.Resources is null) return "#000000";
            return context.Resources.GetString(id);
        }
    }
}
