/*
 * Shrinks a view's container to wrap its content while the view is attached to a window, and puts
 * the container's earlier height back when it is detached. The container is the view's
 * grandparent. The height saved on attach is the value restored on detach, and it is cleared once
 * it has been used.
 */
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using Core.Colaboradores;
using Google.Android.Material.Navigation;
using Java.Lang;
using Color = Android.Graphics.Color;

namespace App.Droid.Menu
{
    public class AttachStateChangeListener : Java.Lang.Object, View.IOnAttachStateChangeListener
    {
        /// <summary>
        /// Holds the grandparent's height between attach and detach. It is null before any attach
        /// and again after each restore, so a detach with no earlier save leaves the layout alone.
        /// </summary>
        private int? _originalHeight = null;
        private readonly View _view;

        public AttachStateChangeListener(View view)
        {
            _view = view;
        }

        public void OnViewAttachedToWindow(View attachedView)
        {
            if (attachedView == _view)
            {
                // The layout parameters that get resized belong to the grandparent, not to the
                // view itself. If the view has no grandparent View, nothing is saved.
                if (attachedView.Parent.Parent is View parent)
                {
                    var param = parent.LayoutParameters;
                    _originalHeight = param.Height;
                    // -2 is Android's WRAP_CONTENT. For example, a fixed height of 48 is saved and
                    // the container becomes only as tall as its content.
                    param.Height = -2;
                    parent.LayoutParameters = param;
                }
            }
        }

        public void OnViewDetachedFromWindow(View detachedView)
        {
            var originalHeight = _originalHeight;
            if (originalHeight != null && detachedView.Parent.Parent is View parent)
            {
                var param = parent.LayoutParameters;
                // The saved height is cleared before it is applied, so a second detach without a
                // new attach does nothing.
                _originalHeight = null;
                param.Height = (int)originalHeight;
                parent.LayoutParameters = param;
            }
        }
    }
}
