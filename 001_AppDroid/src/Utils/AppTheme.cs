/*
 * Resolves theme attributes of the given context to resource IDs; only colorPrimaryDark is
 * exposed.
 */
using Android.Content;
using Android.Util;
using System;

namespace App.Droid.Utils
{
    public sealed class AppTheme
    {
        private readonly Context _context;

        public AppTheme(Context context)
        {
            _context = context;
        }

        static int ResolverAtributoDoTema(Context context, int attribute)
        {
            var value = new TypedValue();
            // The result of ResolveAttribute is ignored, so an attribute missing from the theme
            // yields a ResourceId of 0.
            context.Theme.ResolveAttribute(attribute, value, true);
            return value.ResourceId;
        }

        /// <summary>
        /// Resolved again on every read, against the context's current theme.
        /// </summary>
        public int ColorPrimaryDarkResId => ResolverAtributoDoTema(_context, Resource.Attribute.colorPrimaryDark);
    }
}
