// Stand-in for AndroidX.Lifecycle.LiveData / MutableLiveData / IObserver (androidx.lifecycle): a value whose observers
// hear each new value while their owner is at least STARTED (or always, for ObserveForever); PostValue goes through
// the UI loop.
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public interface IObserver : IJavaObject
    {
        void OnChanged(Java.Lang.Object value);
    }

    public abstract class LiveData : Java.Lang.Object
    {
        const int SemVersao = -1;

        readonly List<Observacao> observacoes = new List<Observacao>();
        Java.Lang.Object valor;
        int versao = SemVersao;

        protected LiveData() { }

        protected LiveData(Java.Lang.Object value)
        {
            valor = value;
            versao = 0;
        }

        public virtual Java.Lang.Object Value => valor;

        public bool IsInitialized => versao != SemVersao;
        public bool HasObservers => observacoes.Count > 0;
        public bool HasActiveObservers => observacoes.Any(o => o.Ativa);

        public virtual void Observe(ILifecycleOwner owner, IObserver observer)
        {
            if (owner.Lifecycle.CurrentState == Lifecycle.State.Destroyed) return;
            // A second Observe of the same observer is ignored here even under another owner,
            // where androidx throws IllegalArgumentException.
            if (observacoes.Any(o => o.Observador == observer)) return;
            var observacao = new Observacao(this, observer, owner);
            observacoes.Add(observacao);
            owner.Lifecycle.AddObserver(observacao);
        }

        public virtual void ObserveForever(IObserver observer)
        {
            if (observacoes.Any(o => o.Observador == observer)) return;
            var observacao = new Observacao(this, observer, null);
            observacoes.Add(observacao);
            observacao.MudarAtividade(true);
        }

        public virtual void RemoveObserver(IObserver observer)
        {
            var observacao = observacoes.FirstOrDefault(o => o.Observador == observer);
            if (observacao == null) return;
            observacoes.Remove(observacao);
            observacao.Dono?.Lifecycle.RemoveObserver(observacao);
            // Ativa is set directly, so removing the last active observer does not call OnInactive
            // here, unlike androidx.
            observacao.Ativa = false;
        }

        public virtual void RemoveObservers(ILifecycleOwner owner)
        {
            foreach (var observacao in observacoes.Where(o => o.Dono == owner).ToList())
                RemoveObserver(observacao.Observador);
        }

        protected virtual void OnActive() { }
        protected virtual void OnInactive() { }

        // setValue: must run on the UI thread; every active observer hears the new value now.
        protected void DefinirValor(Java.Lang.Object value)
        {
            // There is no main-thread check here; androidx's setValue throws IllegalStateException
            // off the main thread.
            versao++;
            valor = value;
            foreach (var observacao in observacoes.ToList())
                observacao.Entregar();
        }

        // postValue: the value is set on the UI loop.
        protected void PostarValor(Java.Lang.Object value) => Android.Host.Dispositivo.Post(() => DefinirValor(value));

        sealed class Observacao : Java.Lang.Object, ILifecycleEventObserver
        {
            readonly LiveData dados;
            int ultimaVersao = SemVersao;

            public Observacao(LiveData dados, IObserver observador, ILifecycleOwner dono)
            {
                this.dados = dados;
                Observador = observador;
                Dono = dono;
            }

            public IObserver Observador { get; }
            public ILifecycleOwner Dono { get; }
            public bool Ativa { get; set; }

            public void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e)
            {
                if (source.Lifecycle.CurrentState == Lifecycle.State.Destroyed)
                {
                    dados.RemoveObserver(Observador);
                    return;
                }
                MudarAtividade(source.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started));
            }

            public void MudarAtividade(bool ativa)
            {
                if (ativa == Ativa) return;
                bool haviaAtivas = dados.HasActiveObservers;
                Ativa = ativa;
                if (ativa && !haviaAtivas) dados.OnActive();
                if (!ativa && !dados.HasActiveObservers) dados.OnInactive();
                if (ativa) Entregar();
            }

            public void Entregar()
            {
                if (!Ativa || ultimaVersao >= dados.versao) return;
                ultimaVersao = dados.versao;
                Observador.OnChanged(dados.valor);
            }
        }
    }

    public class MutableLiveData : LiveData
    {
        public MutableLiveData() { }
        public MutableLiveData(Java.Lang.Object value) : base(value) { }

        public virtual void SetValue(Java.Lang.Object value) => DefinirValor(value);
        /// <summary>
        /// Each post here sets its own value in turn; androidx keeps only the latest value posted
        /// before the UI loop runs and delivers it once.
        /// </summary>
        public virtual void PostValue(Java.Lang.Object value) => PostarValor(value);
    }
}
