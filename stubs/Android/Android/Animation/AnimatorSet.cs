// Stand-in for Android.Animation.AnimatorSet (Mono.Android): plays its animators together (Play/With, PlayTogether) or
// one after another (Before/After, PlaySequentially) and tells its listeners when all have ended.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Animation
{
    public sealed class AnimatorSet : Animator
    {
        // Steps run one after another; the animators of a step run together.
        readonly List<List<Animator>> _etapas = new List<List<Animator>>();
        long _duracao = -1;
        int _geracao;
        bool _rodando;

        public AnimatorSet() { }

        public override long Duration => _duracao;
        /// <summary>
        /// A negative duration is stored here as it is, whereas Android's AnimatorSet.setDuration
        /// throws IllegalArgumentException for it.
        /// </summary>
        public override AnimatorSet SetDuration(long duration) { _duracao = duration; return this; }
        public override bool IsRunning => _rodando;
        public IList<Animator> ChildAnimations => _etapas.SelectMany(e => e).ToList();

        public Builder Play(Animator anim)
        {
            var etapa = _etapas.FirstOrDefault(e => e.Contains(anim));
            if (etapa == null) { etapa = new List<Animator> { anim }; _etapas.Add(etapa); }
            return new Builder(this, etapa);
        }
        public void PlayTogether(params Animator[] items) => _etapas.Add(items.ToList());
        public void PlaySequentially(params Animator[] items)
        {
            foreach (var a in items) _etapas.Add(new List<Animator> { a });
        }

        public override void Start()
        {
            int geracao = ++_geracao;
            _rodando = true;
            Android.Host.Dispositivo.PostDelayed(() =>
            {
                if (geracao != _geracao) return;
                AvisarInicio();
                RodarEtapa(0, geracao);
            }, StartDelay);
        }

        void RodarEtapa(int indice, int geracao)
        {
            if (geracao != _geracao) return;
            if (indice >= _etapas.Count)
            {
                _rodando = false;
                AvisarFim();
                return;
            }
            var etapa = _etapas[indice];
            int pendentes = etapa.Count;
            foreach (var a in etapa)
            {
                if (_duracao >= 0) a.SetDuration(_duracao);
                if (Interpolator != null) a.SetInterpolator(Interpolator);
                var ouvinte = new AoTerminar(() => { if (--pendentes == 0) RodarEtapa(indice + 1, geracao); });
                a.AddListener(ouvinte);
                a.AnimationEnd += Remover;
                void Remover(object s, EventArgs e) { a.RemoveListener(ouvinte); a.AnimationEnd -= Remover; }
                a.Start();
            }
            if (etapa.Count == 0) RodarEtapa(indice + 1, geracao);
        }

        public override void Cancel()
        {
            if (!_rodando) return;
            _geracao++;
            _rodando = false;
            foreach (var a in _etapas.SelectMany(e => e)) a.Cancel();
            AvisarCancelamento();
            AvisarFim();
        }

        public override void End()
        {
            if (!_rodando) return;
            _geracao++;
            foreach (var a in _etapas.SelectMany(e => e)) a.End();
            _rodando = false;
            AvisarFim();
        }

        sealed class AoTerminar : AnimatorListenerAdapter
        {
            readonly Action _acao;
            public AoTerminar(Action acao) { _acao = acao; }
            public override void OnAnimationEnd(Animator animation) => _acao();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AnimatorSet _set;
            readonly List<Animator> _etapa;
            internal Builder(AnimatorSet set, List<Animator> etapa) { _set = set; _etapa = etapa; }

            public Builder With(Animator anim) { _etapa.Add(anim); return this; }
            public Builder Before(Animator anim)
            {
                int i = _set._etapas.IndexOf(_etapa);
                _set._etapas.Insert(i + 1, new List<Animator> { anim });
                return this;
            }
            public Builder After(Animator anim)
            {
                int i = _set._etapas.IndexOf(_etapa);
                _set._etapas.Insert(i, new List<Animator> { anim });
                return this;
            }
            /// <summary>
            /// This delay is added to the StartDelay of each animator in the step, so it stays on
            /// them for later runs; Android instead puts an empty animator of that length ahead of
            /// the step.
            /// </summary>
            public Builder After(long delay)
            {
                foreach (var a in _etapa) a.StartDelay += delay;
                return this;
            }
        }
    }
}
