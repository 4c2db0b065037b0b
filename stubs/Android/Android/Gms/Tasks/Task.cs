// Stand-in for Android.Gms.Tasks.Task / IOnCompleteListener (Play services): the result (or failure) of an asynchronous
// operation; complete listeners are called on the UI loop, at once if it has already finished.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }
        public abstract bool IsSuccessful { get; }
        public abstract bool IsCanceled { get; }
        public abstract Java.Lang.Exception Exception { get; }
        public abstract Java.Lang.Object Result { get; }
        public abstract Java.Lang.Object GetResult(Java.Lang.Class exceptionType);
        public abstract Task AddOnCompleteListener(IOnCompleteListener listener);
    }

    /// <summary>A task finished by the code that made it (SetResult / SetException), as TaskCompletionSource does.</summary>
    public class TaskCompletionSource : Java.Lang.Object
    {
        readonly TarefaDoServico tarefa = new TarefaDoServico();

        public Task Task => tarefa;
        public void SetResult(Java.Lang.Object result) => tarefa.Concluir(result, null);
        public void SetException(Java.Lang.Exception e) => tarefa.Concluir(null, e);

        sealed class TarefaDoServico : Task
        {
            readonly List<IOnCompleteListener> ouvintes = new List<IOnCompleteListener>();
            Java.Lang.Object resultado;
            Java.Lang.Exception erro;
            bool concluida;

            public override bool IsComplete => concluida;
            public override bool IsSuccessful => concluida && erro == null;
            /// <summary>
            /// This is always false because this stub has no way to cancel. In Play services, a
            /// TaskCompletionSource made with a CancellationToken can end cancelled.
            /// </summary>
            public override bool IsCanceled => false;
            public override Java.Lang.Exception Exception => erro;

            public override Java.Lang.Object Result
            {
                get
                {
                    if (!concluida) throw new Java.Lang.IllegalStateException("Task is not yet complete");
                    if (erro != null) throw new RuntimeExecutionException(erro);
                    return resultado;
                }
            }

            public override Java.Lang.Object GetResult(Java.Lang.Class exceptionType)
            {
                if (concluida && erro != null && exceptionType.Tipo.IsInstanceOfType(erro)) throw erro;
                return Result;
            }

            public override Task AddOnCompleteListener(IOnCompleteListener listener)
            {
                if (concluida) Android.Host.Dispositivo.Post(() => listener.OnComplete(this));
                else ouvintes.Add(listener);
                return this;
            }

            internal void Concluir(Java.Lang.Object valor, Java.Lang.Exception e)
            {
                if (concluida) throw new Java.Lang.IllegalStateException("Task is already complete");
                concluida = true;
                resultado = valor;
                erro = e;
                var lista = ouvintes.ToArray();
                ouvintes.Clear();
                Android.Host.Dispositivo.Post(() => { foreach (var o in lista) o.OnComplete(this); });
            }
        }
    }

    public class RuntimeExecutionException : Java.Lang.RuntimeException
    {
        public RuntimeExecutionException(Java.Lang.Throwable cause) : base(cause?.Message, cause) { }
    }
}
