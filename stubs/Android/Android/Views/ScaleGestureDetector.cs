// Stand-in for Android.Views.ScaleGestureDetector (Mono.Android): turns two-finger touch events into OnScaleBegin /
// OnScale / OnScaleEnd calls with the span ratio and the focus point.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener _ouvinte;
        float _vaoAnterior, _vaoAtual;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { _ouvinte = listener; }

        public bool IsInProgress { get; private set; }
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float CurrentSpan => _vaoAtual;
        public float PreviousSpan => _vaoAnterior;
        public float ScaleFactor => _vaoAnterior > 0 ? _vaoAtual / _vaoAnterior : 1f;

        /// <summary>Two or more pointers start a gesture; each move reports the change of their span (distance).</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            FocusX = e.GetX();
            FocusY = e.GetY();
            var acao = e.ActionMasked;
            if (acao == MotionEventActions.Up || acao == MotionEventActions.Cancel || (acao == MotionEventActions.PointerUp && e.PointerCount <= 2))
            {
                if (IsInProgress) { _ouvinte.OnScaleEnd(this); IsInProgress = false; }
                return true;
            }
            if (e.PointerCount < 2) return true;
            var vao = Vao(e);
            // A gesture begins as soon as two pointers are seen. Android first waits for the span
            // to pass a minimum and a slop.
            if (!IsInProgress)
            {
                _vaoAnterior = _vaoAtual = vao;
                IsInProgress = _ouvinte.OnScaleBegin(this);
                return true;
            }
            if (acao == MotionEventActions.Move)
            {
                _vaoAtual = vao;
                if (_ouvinte.OnScale(this)) _vaoAnterior = _vaoAtual;
            }
            return true;
        }

        static float Vao(MotionEvent e) => e.Vao;

        public interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }
    }
}
