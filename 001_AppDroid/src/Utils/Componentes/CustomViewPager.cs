/*
 * A ViewPager whose page swiping can be switched off. While _swipeEnabled is false it never
 * intercepts a touch sequence, so child views on the page get the drags, as ImageViewTouch needs
 * while zoomed.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Java.Lang;
using Exception = System.Exception;
using IAttributeSet = Android.Util.IAttributeSet;

namespace App.Droid.Utils.Componentes
{
    public class CustomViewPager : AndroidX.ViewPager.Widget.ViewPager
    {
        public bool _swipeEnabled { get; set; }

        public CustomViewPager(Context context) : base(context)
        {
            _swipeEnabled = true;
        }
        public CustomViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _swipeEnabled = true;
        }

        public override bool OnInterceptTouchEvent(Android.Views.MotionEvent ev)
        {
            try
            {
                return _swipeEnabled && base.OnInterceptTouchEvent(ev);
            }
            catch (Exception e)
            {
                // Any exception from the base interception is swallowed and treated as not
                // intercepting.
                return false;
            }
        }
    }
}
