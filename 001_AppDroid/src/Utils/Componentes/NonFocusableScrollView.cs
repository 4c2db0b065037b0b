/*
 * Keeps a ScrollView from handing focus to its children when focus is requested through it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace App.Droid.Utils.Componentes;

public class NonFocusableScrollView : ScrollView
{
    public NonFocusableScrollView(
        Context context) : base(context)
    {
    }

    public NonFocusableScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    public NonFocusableScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
    }

    /// <summary>
    /// Returning true reports the focus request as handled without giving focus to any descendant.
    /// </summary>
    protected override bool OnRequestFocusInDescendants(int direction, Rect previouslyFocusedRect)
    {
        return true;
    }
}
