// Stand-in for Android.Views.Animations.IInterpolator and the framework interpolators (Mono.Android): the curves of time.
using System;
using Android.Animation;
using Android.Runtime;

namespace Android.Views.Animations
{
    public interface IInterpolator : ITimeInterpolator { }

    public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator
    {
        protected BaseInterpolator() { }
        protected BaseInterpolator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract float GetInterpolation(float input);
    }

    public class LinearInterpolator : BaseInterpolator
    {
        public override float GetInterpolation(float input) => input;
    }

    public class AccelerateInterpolator : BaseInterpolator
    {
        readonly float _fator;
        public AccelerateInterpolator() : this(1f) { }
        public AccelerateInterpolator(float factor) { _fator = factor; }
        public override float GetInterpolation(float input) => _fator == 1f ? input * input : (float)Math.Pow(input, 2 * _fator);
    }

    public class DecelerateInterpolator : BaseInterpolator
    {
        readonly float _fator;
        public DecelerateInterpolator() : this(1f) { }
        public DecelerateInterpolator(float factor) { _fator = factor; }
        public override float GetInterpolation(float input)
            => _fator == 1f ? 1f - (1f - input) * (1f - input) : (float)(1.0 - Math.Pow(1.0 - input, 2 * _fator));
    }

    public class AccelerateDecelerateInterpolator : BaseInterpolator
    {
        public override float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
    }

    public class OvershootInterpolator : BaseInterpolator
    {
        readonly float _tensao;
        public OvershootInterpolator() : this(2f) { }
        public OvershootInterpolator(float tension) { _tensao = tension; }
        public override float GetInterpolation(float t) { t -= 1f; return t * t * ((_tensao + 1) * t + _tensao) + 1f; }
    }
}
