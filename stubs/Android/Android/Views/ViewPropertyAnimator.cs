// Stand-in for Android.Views.ViewPropertyAnimator (Mono.Android): view.Animate() – queues property changes, starts on
// the next turn of the UI loop (or Start()), sets the final values and, after the duration, runs the end action/listener.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Runtime;

namespace Android.Views
{
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _view;
        readonly List<Action> _mudancas = new List<Action>();
        Java.Lang.IRunnable _inicio, _fim;
        Animator.IAnimatorListener _ouvinte;
        bool _agendado;
        int _geracao;

        internal ViewPropertyAnimator(View view) { _view = view; }

        public long Duration { get; private set; } = 300;
        public long StartDelay { get; private set; }
        public ITimeInterpolator Interpolator { get; private set; }

        public ViewPropertyAnimator Alpha(float value) => Mudar(() => _view.Alpha = value);
        public ViewPropertyAnimator AlphaBy(float value) => Mudar(() => _view.Alpha += value);
        public ViewPropertyAnimator TranslationX(float value) => Mudar(() => _view.TranslationX = value);
        public ViewPropertyAnimator TranslationXBy(float value) => Mudar(() => _view.TranslationX += value);
        public ViewPropertyAnimator TranslationY(float value) => Mudar(() => _view.TranslationY = value);
        public ViewPropertyAnimator TranslationYBy(float value) => Mudar(() => _view.TranslationY += value);
        public ViewPropertyAnimator TranslationZ(float value) => Mudar(() => _view.TranslationZ = value);
        public ViewPropertyAnimator X(float value) => Mudar(() => _view.SetX(value));
        public ViewPropertyAnimator Y(float value) => Mudar(() => _view.SetY(value));
        public ViewPropertyAnimator ScaleX(float value) => Mudar(() => _view.ScaleX = value);
        public ViewPropertyAnimator ScaleY(float value) => Mudar(() => _view.ScaleY = value);
        public ViewPropertyAnimator Rotation(float value) => Mudar(() => _view.Rotation = value);
        public ViewPropertyAnimator RotationBy(float value) => Mudar(() => _view.Rotation += value);

        public ViewPropertyAnimator SetDuration(long duration) { Duration = duration; return this; }
        public ViewPropertyAnimator SetStartDelay(long startDelay) { StartDelay = startDelay; return this; }
        public ViewPropertyAnimator SetInterpolator(ITimeInterpolator interpolator) { Interpolator = interpolator; return this; }
        public ViewPropertyAnimator SetListener(Animator.IAnimatorListener listener) { _ouvinte = listener; return this; }
        public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable runnable) { _inicio = runnable; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { _fim = runnable; return this; }
        /// <summary>
        /// Does nothing in this stub, unlike Android, which gives the view a hardware layer for the
        /// animation.
        /// </summary>
        public ViewPropertyAnimator WithLayer() => this;

        ViewPropertyAnimator Mudar(Action mudanca)
        {
            _mudancas.Add(mudanca);
            if (!_agendado)
            {
                _agendado = true;
                Android.Host.Dispositivo.Post(() => { if (_agendado) Start(); });
            }
            return this;
        }

        public void Start()
        {
            _agendado = false;
            var mudancas = _mudancas.ToArray();
            _mudancas.Clear();
            var inicio = _inicio; var fim = _fim; var ouvinte = _ouvinte;
            _inicio = null; _fim = null;
            int geracao = ++_geracao;
            Android.Host.Dispositivo.PostDelayed(() =>
            {
                if (geracao != _geracao) return;
                inicio?.Run();
                // The listener gets null for the animator here, unlike Android, which passes the
                // running Animator.
                ouvinte?.OnAnimationStart(null);
                // All queued values are set at once after the start delay, and the Interpolator is
                // never used, unlike Android, which moves each property gradually over the
                // duration.
                foreach (var m in mudancas) m();
                Android.Host.Dispositivo.PostDelayed(() =>
                {
                    if (geracao != _geracao) return;
                    ouvinte?.OnAnimationEnd(null);
                    fim?.Run();
                }, Duration);
            }, StartDelay);
        }

        public void Cancel()
        {
            _agendado = false;
            _mudancas.Clear();
            _geracao++;
            _ouvinte?.OnAnimationCancel(null);
        }
    }
}
