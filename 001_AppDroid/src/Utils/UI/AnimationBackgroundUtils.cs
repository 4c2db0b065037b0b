/*
 * Animator listener that changes a view's background in two steps. When the animation starts it
 * sets alert_background_animation, and one second after the animation ends it sets the solid
 * colorAlerta color.
 */
using Android.Animation;
using Android.Views;
using App.Droid.Extensions;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Droid.Utils.UI
{
    public class AnimationBackgroundUtils : Object, Animator.IAnimatorListener
    {
        private View _view;

        public AnimationBackgroundUtils(View view)
        {
            _view = view;
        }

        public void OnAnimationCancel(Animator animation)
        {
        }

        public void OnAnimationEnd(Animator animation)
        {
            // PostDelayed queues the color change on the view's message queue, to run after 1000
            // milliseconds.
            _view.PostDelayed(
                () => { _view.SetBackgroundColor(_view.Context.ObterCor(Resource.Color.colorAlerta)); }, 1000);
        }

        public void OnAnimationRepeat(Animator animation)
        {
        }

        public void OnAnimationStart(Animator animation)
        {
            _view.SetBackgroundResource(Resource.Drawable.alert_background_animation);
        }
    }
}
