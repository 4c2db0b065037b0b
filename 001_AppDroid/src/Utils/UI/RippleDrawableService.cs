using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;

namespace App.Droid.Utils.UI;

public static class RippleDrawableService
{
    /// <summary>
    /// Atribui o efeito de Ripple ao foreground do FrameLayout para que os
    /// filhos não criem o efeito de Ripple.
    /// </summary>
    public static void AtribuirRippleEffect(FrameLayout frameLayout)
    {
        frameLayout.Foreground = ObterRippleEffect(frameLayout.Context);
    }

    /// <summary>
    /// Resolves the theme's selectableItemBackground attribute to a drawable; the result may be
    /// null if the resource cannot be loaded.
    /// </summary>
    public static Drawable? ObterRippleEffect(Context context)
    {
        var outValue = new TypedValue();
        context.Theme.ResolveAttribute(Resource.Attribute.selectableItemBackground, outValue, true);

        return ContextCompat.GetDrawable(context, outValue.ResourceId);
    }
}
