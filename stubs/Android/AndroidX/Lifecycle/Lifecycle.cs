// Stand-in for AndroidX.Lifecycle.Lifecycle (androidx.lifecycle): the states and events of a lifecycle owner.
using System;

namespace AndroidX.Lifecycle
{
    public abstract class Lifecycle : Java.Lang.Object
    {
        public abstract State CurrentState { get; }
        public abstract void AddObserver(ILifecycleObserver observer);
        public abstract void RemoveObserver(ILifecycleObserver observer);

        public sealed class State : Java.Lang.Object
        {
            public static readonly State Destroyed = new State("DESTROYED", 0);
            public static readonly State Initialized = new State("INITIALIZED", 1);
            public static readonly State Created = new State("CREATED", 2);
            public static readonly State Started = new State("STARTED", 3);
            public static readonly State Resumed = new State("RESUMED", 4);

            State(string nome, int ordem) { Nome = nome; Ordem = ordem; }

            internal string Nome { get; }
            internal int Ordem { get; }

            public bool IsAtLeast(State state) => Ordem >= state.Ordem;
            public int Ordinal() => Ordem;
            public string Name() => Nome;
            public override string ToString() => Nome;
        }

        public sealed class Event : Java.Lang.Object
        {
            public static readonly Event OnCreate = new Event("ON_CREATE", State.Created);
            public static readonly Event OnStart = new Event("ON_START", State.Started);
            public static readonly Event OnResume = new Event("ON_RESUME", State.Resumed);
            public static readonly Event OnPause = new Event("ON_PAUSE", State.Started);
            public static readonly Event OnStop = new Event("ON_STOP", State.Created);
            public static readonly Event OnDestroy = new Event("ON_DESTROY", State.Destroyed);
            public static readonly Event OnAny = new Event("ON_ANY", null);

            Event(string nome, State alvo) { Nome = nome; Alvo = alvo; }

            internal string Nome { get; }
            internal State Alvo { get; }

            /// <summary>
            /// For OnAny this gives null, while androidx throws IllegalArgumentException because
            /// ON_ANY has no target state.
            /// </summary>
            public State TargetState => Alvo;
            public override string ToString() => Nome;

            /// <summary>The event that brings an owner up into the given state (ON_CREATE for CREATED...).</summary>
            public static Event UpTo(State state) =>
                state == State.Created ? OnCreate : state == State.Started ? OnStart : state == State.Resumed ? OnResume : null;

            /// <summary>The event that takes an owner down from the given state (ON_PAUSE from RESUMED...).</summary>
            public static Event DownFrom(State state) =>
                state == State.Created ? OnDestroy : state == State.Started ? OnStop : state == State.Resumed ? OnPause : null;

            // @OnLifecycleEvent(Lifecycle.Event.ON_XXX) as an attribute: the method runs when the owner reaches that event.
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnCreateAttribute : EventoAttribute { public OnCreateAttribute() : base(OnCreate) { } }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnStartAttribute : EventoAttribute { public OnStartAttribute() : base(OnStart) { } }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnResumeAttribute : EventoAttribute { public OnResumeAttribute() : base(OnResume) { } }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnPauseAttribute : EventoAttribute { public OnPauseAttribute() : base(OnPause) { } }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnStopAttribute : EventoAttribute { public OnStopAttribute() : base(OnStop) { } }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnDestroyAttribute : EventoAttribute { public OnDestroyAttribute() : base(OnDestroy) { } }
            [AttributeUsage(AttributeTargets.Method)] public sealed class OnAnyAttribute : EventoAttribute { public OnAnyAttribute() : base(OnAny) { } }

            public abstract class EventoAttribute : Attribute
            {
                protected EventoAttribute(Event evento) { Evento = evento; }
                internal Event Evento { get; }
            }
        }
    }
}
