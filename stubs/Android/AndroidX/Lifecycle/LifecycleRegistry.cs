// Stand-in for AndroidX.Lifecycle.LifecycleRegistry (androidx.lifecycle): keeps an owner's state and tells its observers
// each event as the owner moves (event observers, default observers and [Lifecycle.Event.OnXxx] methods).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AndroidX.Lifecycle
{
    public class LifecycleRegistry : Lifecycle
    {
        readonly ILifecycleOwner dono;
        readonly List<(ILifecycleObserver Observador, State Estado)> observadores = new List<(ILifecycleObserver, State)>();
        State estado = State.Initialized;

        public LifecycleRegistry(ILifecycleOwner provider) { dono = provider; }

        public override State CurrentState => estado;

        public void SetCurrentState(State state) => MoverPara(state);

        public virtual void HandleLifecycleEvent(Event e) => MoverPara(e.TargetState);

        public override void AddObserver(ILifecycleObserver observer)
        {
            if (observer == null || observadores.Any(o => o.Observador == observer)) return;
            observadores.Add((observer, estado == State.Destroyed ? State.Destroyed : State.Initialized));
            Sincronizar();
        }

        public override void RemoveObserver(ILifecycleObserver observer) => observadores.RemoveAll(o => o.Observador == observer);

        public int ObserverCount => observadores.Count;

        void MoverPara(State alvo)
        {
            if (alvo == null || alvo == estado) return;
            estado = alvo;
            Sincronizar();
            if (estado == State.Destroyed) observadores.Clear();
        }

        // Brings every observer, one event at a time, to the owner's state.
        void Sincronizar()
        {
            // Each pass moves every observer one step, in order of addition; androidx takes each
            // observer through all its steps before the next one, and moves down from the newest
            // observer first.
            bool mudou = true;
            while (mudou)
            {
                mudou = false;
                foreach (var item in observadores.ToList())
                {
                    int i = observadores.IndexOf(item);
                    if (i < 0 || item.Estado == estado) continue;
                    Event evento;
                    State novo;
                    if (item.Estado.Ordem < estado.Ordem)
                    {
                        novo = item.Estado == State.Initialized ? State.Created : item.Estado == State.Created ? State.Started : State.Resumed;
                        evento = Event.UpTo(novo);
                    }
                    else
                    {
                        evento = Event.DownFrom(item.Estado);
                        novo = evento.TargetState;
                    }
                    observadores[i] = (item.Observador, novo);
                    Despachar(item.Observador, evento);
                    mudou = true;
                }
            }
        }

        void Despachar(ILifecycleObserver observador, Event evento)
        {
            if (observador is IDefaultLifecycleObserver padrao)
            {
                if (evento == Event.OnCreate) padrao.OnCreate(dono);
                else if (evento == Event.OnStart) padrao.OnStart(dono);
                else if (evento == Event.OnResume) padrao.OnResume(dono);
                else if (evento == Event.OnPause) padrao.OnPause(dono);
                else if (evento == Event.OnStop) padrao.OnStop(dono);
                else if (evento == Event.OnDestroy) padrao.OnDestroy(dono);
            }
            if (observador is ILifecycleEventObserver ouvinte) ouvinte.OnStateChanged(dono, evento);

            // Annotated methods run here even when the observer implements one of the observer
            // interfaces above; androidx calls annotated methods only for observers that implement
            // neither.
            foreach (var metodo in observador.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var marca = metodo.GetCustomAttribute<Event.EventoAttribute>();
                if (marca == null || (marca.Evento != evento && marca.Evento != Event.OnAny)) continue;
                var parametros = metodo.GetParameters();
                var argumentos = parametros.Length == 0 ? Array.Empty<object>()
                    : parametros.Length == 1 ? new object[] { dono } : new object[] { dono, evento };
                metodo.Invoke(observador, argumentos);
            }
        }
    }
}
