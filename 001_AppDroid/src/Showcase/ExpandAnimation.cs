/*
 * Grows a view's layout height toward HeightFinal, never below HeightInicial, and runs Callback
 * when the final height is reached. Callers set V, both heights and Callback, then call Expandir.
 */
using System;

using Android.Views;
using Android.Views.Animations;

namespace App.Droid.Showcase
{
    public class ExpandAnimation : Animation
    {
        View _v;
        int _hInicial;
        int _hFinal;

        private Action _callback;

        public View V
        {
            get { return _v; }
            set { _v = value; }
        }
        public int HeightInicial
        {
            get { return _hInicial; }
            set { _hInicial = value; }
        }
        public int HeightFinal
        {
            get { return _hFinal; }
            set { _hFinal = value; }
        }

        public Action Callback
        {
            set { _callback = value; }
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // With HeightInicial 100 and HeightFinal 400, t=0.1 gives 40 (applied as 100), t=0.5
            // gives 200, and t=1 takes exactly 400, which fires Callback.
            int newHeight = interpolatedTime == 1 ? _hFinal : (int)(_hFinal * interpolatedTime);

            _v.LayoutParameters.Height = newHeight < _hInicial ? _hInicial : newHeight;
            _v.RequestLayout();
            if (newHeight == _hFinal)
            {
                _callback();
            }
        }

        public override bool WillChangeBounds()
        {
            return true;
        }

        public void Expandir()
        {
            _v.StartAnimation(this);
        }

    }
}
