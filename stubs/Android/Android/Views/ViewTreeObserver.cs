// Stand-in for Android.Views.ViewTreeObserver (Mono.Android): the listeners of a view tree, called after each layout pass.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> _layout = new List<IOnGlobalLayoutListener>();
        readonly List<IOnPreDrawListener> _preDraw = new List<IOnPreDrawListener>();
        readonly List<IOnScrollChangedListener> _scroll = new List<IOnScrollChangedListener>();

        /// <summary>
        /// Always true in this stub, unlike Android, where an observer can stop being alive.
        /// </summary>
        public bool IsAlive => true;
        public event EventHandler GlobalLayout;
        public event EventHandler<PreDrawEventArgs> PreDraw;

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _layout.Add(listener);
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim) => _layout.Remove(victim);
        [Obsolete] public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener victim) => _layout.Remove(victim);
        public void AddOnPreDrawListener(IOnPreDrawListener listener) => _preDraw.Add(listener);
        public void RemoveOnPreDrawListener(IOnPreDrawListener victim) => _preDraw.Remove(victim);
        /// <summary>
        /// Nothing in this stub calls these listeners, unlike Android, which calls them when the
        /// tree scrolls.
        /// </summary>
        public void AddOnScrollChangedListener(IOnScrollChangedListener listener) => _scroll.Add(listener);
        public void RemoveOnScrollChangedListener(IOnScrollChangedListener victim) => _scroll.Remove(victim);

        public void DispatchOnGlobalLayout()
        {
            foreach (var l in _layout.ToArray()) l.OnGlobalLayout();
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }
        public bool DispatchOnPreDraw()
        {
            bool cancelar = false;
            foreach (var l in _preDraw.ToArray()) cancelar |= !l.OnPreDraw();
            if (PreDraw != null)
            {
                var args = new PreDrawEventArgs(true);
                PreDraw(this, args);
                cancelar |= !args.Handled;
            }
            return cancelar;
        }

        public interface IOnGlobalLayoutListener : IJavaObject { void OnGlobalLayout(); }
        public interface IOnPreDrawListener : IJavaObject { bool OnPreDraw(); }
        public interface IOnScrollChangedListener : IJavaObject { void OnScrollChanged(); }

        public class PreDrawEventArgs : EventArgs
        {
            public PreDrawEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }
}
