// Stand-in for Android.Animation.Animator / AnimatorListenerAdapter / ITimeInterpolator (Mono.Android): an animation
// run on the UI loop: start (after StartDelay), then end after Duration, telling its listeners.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    public abstract class Animator : Java.Lang.Object
    {
        protected readonly List<IAnimatorListener> Ouvintes = new List<IAnimatorListener>();

        protected Animator() { }
        protected Animator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual long StartDelay { get; set; }
        public abstract long Duration { get; }
        public abstract Animator SetDuration(long duration);
        public virtual ITimeInterpolator Interpolator { get; protected set; }
        public virtual void SetInterpolator(ITimeInterpolator value) => Interpolator = value;
        public abstract bool IsRunning { get; }
        public virtual bool IsStarted => IsRunning;
        /// <summary>
        /// Returns the live internal list, which is never null here; Android's getListeners returns
        /// null while no listener has been added.
        /// </summary>
        public IList<IAnimatorListener> Listeners => Ouvintes;

        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        public event EventHandler AnimationRepeat;

        public void AddListener(IAnimatorListener listener) => Ouvintes.Add(listener);
        public void RemoveListener(IAnimatorListener listener) => Ouvintes.Remove(listener);
        public void RemoveAllListeners() => Ouvintes.Clear();

        public abstract void Start();
        public abstract void Cancel();
        public abstract void End();
        public virtual void SetTarget(Java.Lang.Object target) { }

        protected void AvisarInicio()
        {
            foreach (var l in Ouvintes.ToArray()) l.OnAnimationStart(this);
            AnimationStart?.Invoke(this, EventArgs.Empty);
        }
        protected void AvisarFim()
        {
            foreach (var l in Ouvintes.ToArray()) l.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }
        protected void AvisarCancelamento()
        {
            foreach (var l in Ouvintes.ToArray()) l.OnAnimationCancel(this);
            AnimationCancel?.Invoke(this, EventArgs.Empty);
        }
        protected void AvisarRepeticao()
        {
            foreach (var l in Ouvintes.ToArray()) l.OnAnimationRepeat(this);
            AnimationRepeat?.Invoke(this, EventArgs.Empty);
        }

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationRepeat(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }

    public abstract class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationCancel(Animator animation) { }
        public virtual void OnAnimationEnd(Animator animation) { }
        public virtual void OnAnimationRepeat(Animator animation) { }
        public virtual void OnAnimationStart(Animator animation) { }
    }

    /// <summary>Stand-in for Android.Animation.LayoutTransition: the changes a ViewGroup animates (kept, not played).</summary>
    public class LayoutTransition : Java.Lang.Object
    {
        public const int Appearing = 2, ChangeAppearing = 0, ChangeDisappearing = 1, Changing = 4, Disappearing = 3;
        readonly HashSet<int> _ativos = new HashSet<int> { Appearing, ChangeAppearing, ChangeDisappearing, Disappearing };
        public void EnableTransitionType(int transitionType) => _ativos.Add(transitionType);
        public void DisableTransitionType(int transitionType) => _ativos.Remove(transitionType);
        public bool IsTransitionTypeEnabled(int transitionType) => _ativos.Contains(transitionType);
        /// <summary>
        /// Only stores the value; Android's LayoutTransition.setDuration also applies it to each of
        /// its animations, and this class keeps none.
        /// </summary>
        public void SetDuration(long duration) => Duracao = duration;
        public long Duracao { get; private set; } = 300;
    }
}
