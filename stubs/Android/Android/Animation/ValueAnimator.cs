// Stand-in for Android.Animation.ValueAnimator / ObjectAnimator (Mono.Android): animates a value from its first to its last
// value on the UI loop (a frame at the start and one at the end), calling update listeners; ObjectAnimator sets the named
// property of its target ("alpha" -> Alpha, "x" -> SetX, "Progress" -> Progress) on each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Android.Animation
{
    public class ValueAnimator : Animator
    {
        public const int Infinite = -1;
        readonly List<IAnimatorUpdateListener> _atualizacoes = new List<IAnimatorUpdateListener>();
        protected float[] ValoresFloat;
        protected int[] ValoresInt;
        long _duracao = 300;
        int _geracao;
        bool _rodando;

        public ValueAnimator() { }
        protected ValueAnimator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { ValoresFloat = values };
        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { ValoresInt = values };

        public override long Duration => _duracao;
        /// <summary>
        /// A negative duration is kept here, whereas Android throws IllegalArgumentException for
        /// it.
        /// </summary>
        public override ValueAnimator SetDuration(long duration) { _duracao = duration; return this; }
        public override bool IsRunning => _rodando;
        /// <summary>
        /// RepeatCount and RepeatMode are never read, so the animation runs once; Android repeats
        /// it by the count, and forever for Infinite.
        /// </summary>
        public int RepeatCount { get; set; }
        public ValueAnimatorRepeatMode RepeatMode { get; set; } = ValueAnimatorRepeatMode.Restart;
        public float AnimatedFraction { get; private set; }
        public Java.Lang.Object AnimatedValue { get; private set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public void SetFloatValues(params float[] values) { ValoresFloat = values; ValoresInt = null; }
        public void SetIntValues(params int[] values) { ValoresInt = values; ValoresFloat = null; }
        public void AddUpdateListener(IAnimatorUpdateListener listener) => _atualizacoes.Add(listener);
        public void RemoveUpdateListener(IAnimatorUpdateListener listener) => _atualizacoes.Remove(listener);
        public void RemoveAllUpdateListeners() => _atualizacoes.Clear();

        public override void Start()
        {
            int geracao = ++_geracao;
            _rodando = true;
            Android.Host.Dispositivo.PostDelayed(() =>
            {
                if (geracao != _geracao) return;
                PrepararValores();
                AvisarInicio();
                Quadro(0f);
                Android.Host.Dispositivo.PostDelayed(() =>
                {
                    if (geracao != _geracao) return;
                    Quadro(1f);
                    _rodando = false;
                    AvisarFim();
                }, Duration);
            }, StartDelay);
        }

        public override void Cancel()
        {
            if (!_rodando) return;
            _geracao++;
            _rodando = false;
            AvisarCancelamento();
            AvisarFim();
        }

        public override void End()
        {
            // When not running, this does nothing. Android's ValueAnimator.end() on an animator
            // that has not started still starts it and jumps to the end value, calling the start
            // and end listeners.
            if (!_rodando) return;
            _geracao++;
            PrepararValores();
            Quadro(1f);
            _rodando = false;
            AvisarFim();
        }

        /// <summary>Called before the first frame: ObjectAnimator takes the current value when given only the end one.</summary>
        protected virtual void PrepararValores() { }

        void Quadro(float fracao)
        {
            AnimatedFraction = fracao;
            var f = Interpolator?.GetInterpolation(fracao) ?? fracao;
            if (ValoresFloat != null && ValoresFloat.Length > 0) AnimatedValue = new Java.Lang.Float(Interpolar(ValoresFloat, f));
            else if (ValoresInt != null && ValoresInt.Length > 0) AnimatedValue = new Java.Lang.Integer((int)Math.Round(Interpolar(ValoresInt.Select(i => (float)i).ToArray(), f)));
            AplicarValor(AnimatedValue);
            foreach (var l in _atualizacoes.ToArray()) l.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        protected virtual void AplicarValor(Java.Lang.Object valor) { }

        static float Interpolar(float[] valores, float f)
        {
            if (valores.Length == 1) return valores[0];
            var pos = f * (valores.Length - 1);
            int i = Math.Min((int)pos, valores.Length - 2);
            return valores[i] + (valores[i + 1] - valores[i]) * (pos - i);
        }

        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }

    public enum ValueAnimatorRepeatMode { Restart = 1, Reverse = 2 }

    public sealed class ObjectAnimator : ValueAnimator
    {
        public ObjectAnimator() { }

        public Java.Lang.Object Target { get; private set; }
        public string PropertyName { get; set; }
        public override void SetTarget(Java.Lang.Object target) => Target = target;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
            => new ObjectAnimator { Target = target, PropertyName = propertyName, ValoresFloat = values };
        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
            => new ObjectAnimator { Target = target, PropertyName = propertyName, ValoresInt = values };

        public override ObjectAnimator SetDuration(long duration) { base.SetDuration(duration); return this; }

        protected override void PrepararValores()
        {
            if (ValoresFloat?.Length == 1) ValoresFloat = new[] { Convert.ToSingle(Ler() ?? ValoresFloat[0]), ValoresFloat[0] };
            if (ValoresInt?.Length == 1) ValoresInt = new[] { Convert.ToInt32(Ler() ?? ValoresInt[0]), ValoresInt[0] };
        }

        protected override void AplicarValor(Java.Lang.Object valor)
        {
            if (Target == null || valor == null) return;
            object v = valor is Java.Lang.Float f ? f.FloatValue() : (object)((Java.Lang.Integer)valor).IntValue();
            var nome = Nome();
            var prop = Target.GetType().GetProperty(nome, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (prop != null && prop.CanWrite) { prop.SetValue(Target, Convert.ChangeType(v, prop.PropertyType)); return; }
            var metodo = Target.GetType().GetMethods().FirstOrDefault(m => string.Equals(m.Name, "Set" + nome, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == 1);
            metodo?.Invoke(Target, new[] { Convert.ChangeType(v, metodo.GetParameters()[0].ParameterType) });
        }

        object Ler()
        {
            var nome = Nome();
            var prop = Target?.GetType().GetProperty(nome, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (prop != null && prop.CanRead) return prop.GetValue(Target);
            var metodo = Target?.GetType().GetMethods().FirstOrDefault(m => string.Equals(m.Name, "Get" + nome, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == 0);
            return metodo?.Invoke(Target, null);
        }

        string Nome() => char.ToUpperInvariant(PropertyName[0]) + PropertyName.Substring(1);
    }
}
