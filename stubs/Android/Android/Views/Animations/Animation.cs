// Stand-in for Android.Views.Animations.Animation (Mono.Android): a view animation run on the UI loop by
// View.StartAnimation: start (after StartOffset), a first and a last frame through ApplyTransformation, then end.
using System;
using Android.Runtime;

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;
        IAnimationListener _ouvinte;
        int _geracao;

        protected Animation() { }
        protected Animation(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual long Duration { get; set; }
        public virtual long StartOffset { get; set; }
        public virtual bool FillAfter { get; set; }
        public virtual bool FillBefore { get; set; } = true;
        public virtual bool FillEnabled { get; set; }
        public virtual IInterpolator Interpolator { get; set; } = new AccelerateDecelerateInterpolator();
        /// <summary>
        /// RepeatCount only lengthens ComputeDurationHint, and so the wait before the last frame.
        /// Unlike Android, no repeat frames run, RepeatMode is never read, and AnimationRepeat and
        /// OnAnimationRepeat are never raised.
        /// </summary>
        public virtual int RepeatCount { get; set; }
        public virtual RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }
        /// <summary>The transformation of the last frame applied (alpha / translation / scale).</summary>
        public Transformation Transformacao { get; } = new Transformation();
        protected View Alvo { get; private set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;
        public void SetAnimationListener(IAnimationListener listener) => _ouvinte = listener;

        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) { }
        public virtual bool WillChangeBounds() => true;
        public virtual bool WillChangeTransformationMatrix() => true;
        public virtual long ComputeDurationHint() => (StartOffset + Duration) * (RepeatCount < 0 ? 1 : RepeatCount + 1);
        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
        public virtual void Start() => HasStarted = false;
        public virtual void StartNow() => Start();
        public virtual void Reset() { HasStarted = false; HasEnded = false; }

        public virtual void Cancel()
        {
            if (HasStarted && !HasEnded)
            {
                _geracao++;
                Terminar();
            }
        }

        /// <summary>Runs the animation on a view (View.StartAnimation): start, first frame, last frame after the duration, end.</summary>
        internal void Iniciar(View view)
        {
            Alvo = view;
            Reset();
            int geracao = ++_geracao;
            Initialize(view.Width, view.Height, (view.Parent as View)?.Width ?? 0, (view.Parent as View)?.Height ?? 0);
            Android.Host.Dispositivo.PostDelayed(() =>
            {
                if (geracao != _geracao) return;
                HasStarted = true;
                _ouvinte?.OnAnimationStart(this);
                AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
                Quadro(0f);
                Android.Host.Dispositivo.PostDelayed(() =>
                {
                    if (geracao != _geracao) return;
                    Quadro(1f);
                    Terminar();
                }, ComputeDurationHint() - StartOffset);
            }, StartOffset);
        }

        internal void Quadro(float tempo)
        {
            Transformacao.Clear();
            ApplyTransformation(Interpolator?.GetInterpolation(tempo) ?? tempo, Transformacao);
        }

        void Terminar()
        {
            HasEnded = true;
            if (!FillAfter) Transformacao.Clear();
            if (Alvo?.Animation == this) Alvo.Animation = null;
            _ouvinte?.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
        }

        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }
    }

    public enum RepeatMode { Restart = 1, Reverse = 2 }

    public class Transformation : Java.Lang.Object
    {
        public float Alpha { get; set; } = 1f;
        public Android.Graphics.Matrix Matrix { get; } = new Android.Graphics.Matrix();
        public void Clear() { Alpha = 1f; Matrix.Reset(); }
        /// <summary>
        /// Only alpha is combined here, and the matrix of t is dropped. Android's compose also
        /// concatenates the matrices, so here translations and scales of an AnimationSet's children
        /// never reach the set's Transformacao.
        /// </summary>
        public void Compose(Transformation t) { Alpha *= t.Alpha; }
    }

    public class AlphaAnimation : Animation
    {
        readonly float _de, _para;
        public AlphaAnimation(float fromAlpha, float toAlpha) { _de = fromAlpha; _para = toAlpha; }
        protected override void ApplyTransformation(float interpolatedTime, Transformation t) => t.Alpha = _de + (_para - _de) * interpolatedTime;
        public override bool WillChangeBounds() => false;
        public override bool WillChangeTransformationMatrix() => false;
    }

    public class TranslateAnimation : Animation
    {
        readonly float _dx0, _dx1, _dy0, _dy1;
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        { _dx0 = fromXDelta; _dx1 = toXDelta; _dy0 = fromYDelta; _dy1 = toYDelta; }
        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
            => t.Matrix.SetTranslate(_dx0 + (_dx1 - _dx0) * interpolatedTime, _dy0 + (_dy1 - _dy0) * interpolatedTime);
    }

    public class ScaleAnimation : Animation
    {
        readonly float _x0, _x1, _y0, _y1;
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { _x0 = fromX; _x1 = toX; _y0 = fromY; _y1 = toY; }
        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
            => t.Matrix.SetScale(_x0 + (_x1 - _x0) * interpolatedTime, _y0 + (_y1 - _y0) * interpolatedTime);
    }

    public class AnimationSet : Animation
    {
        readonly System.Collections.Generic.List<Animation> _animacoes = new System.Collections.Generic.List<Animation>();
        readonly bool _compartilharInterpolador;

        public AnimationSet(bool shareInterpolator) { _compartilharInterpolador = shareInterpolator; }

        public System.Collections.Generic.IList<Animation> Animations => _animacoes;
        public void AddAnimation(Animation a) => _animacoes.Add(a);
        public override long Duration
        {
            get { long d = 0; foreach (var a in _animacoes) d = Math.Max(d, a.StartOffset + a.Duration); return d; }
            set { foreach (var a in _animacoes) a.Duration = value; }
        }
        public override long ComputeDurationHint()
        {
            long d = 0;
            foreach (var a in _animacoes) d = Math.Max(d, a.ComputeDurationHint());
            return StartOffset + d;
        }
        public override bool WillChangeBounds()
        {
            foreach (var a in _animacoes) if (a.WillChangeBounds()) return true;
            return false;
        }
        /// <summary>
        /// Each child gets the set's own interpolated time, so a child's StartOffset and Duration
        /// do not stagger it. In Android, each child in a set keeps its own timing.
        /// </summary>
        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            foreach (var a in _animacoes)
            {
                if (_compartilharInterpolador) a.Interpolator = Interpolator;
                a.Quadro(interpolatedTime);
                t.Compose(a.Transformacao);
            }
        }
    }
}
