// Part of the device stand-in: the work the app starts from the UI thread and runs off the loop (Task.Run, async
// methods continuing on the thread pool, Task.Delay). A phone keeps running it while the user looks; the device's
// RodarAteOcioso waits for it as it waits for queued work, so a screen read after a tap shows what that work did.
// The tasks are followed through the runtime's task events (TplEventSource): a task scheduled or an async operation
// begun while the UI thread's mark flows (ExecutionContext: from the UI thread into the tasks it starts, and on into
// theirs) is pending until it completes. Pending work is in course while something moves it on: a thread-pool thread
// busy or work queued to the pool, an HTTP request in flight (System.Net.Http's events), a Task.Delay to come. Pending
// work with nothing moving it for a moment waits on the user (a dialog's answer, a result): the loop is idle then.
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;

namespace Android.Host
{
    public static partial class Dispositivo
    {
        static readonly AsyncLocal<bool> trabalhoDaUi = new AsyncLocal<bool>();
        static readonly ConcurrentDictionary<int, string> tarefasPendentes = new ConcurrentDictionary<int, string>();
        static OuvinteDeTarefas ouvinteDeTarefas;

        /// <summary>Marks the calling (UI) thread: what it starts from now on is followed.</summary>
        static void MarcarThreadDaUi()
        {
            ouvinteDeTarefas ??= new OuvinteDeTarefas();
            trabalhoDaUi.Value = true;
        }

        /// <summary>Work started from the UI thread that is still running off the loop (name of each task or async method).</summary>
        public static string[] TrabalhoEmSegundoPlano => tarefasPendentes.Values.ToArray();

        static int requisicoesHttp;
        static long quietoDesde = -1;
        const long MomentoQuieto = 250;

        /// <summary>Whether work started from the UI thread is still running or about to (see the top of the file).</summary>
        static bool TrabalhoEmSegundoPlanoEmCurso(long agora)
        {
            if (tarefasPendentes.IsEmpty) { quietoDesde = -1; return false; }
            ThreadPool.GetMaxThreads(out var maximo, out _);
            ThreadPool.GetAvailableThreads(out var livres, out _);
            // The thread running the loop may be a pool thread itself (a test's): it doesn't count as busy.
            var ocupadas = maximo - livres - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
            if (ocupadas > 0 || ThreadPool.PendingWorkItemCount > 0 || Volatile.Read(ref requisicoesHttp) > 0
                || tarefasPendentes.Values.Contains("Task.Delay"))
            {
                quietoDesde = -1;
                return true;
            }
            if (quietoDesde < 0) quietoDesde = agora;
            return agora - quietoDesde < MomentoQuieto;
        }

        sealed class OuvinteDeTarefas : EventListener
        {
            // TplEventSource keywords: Tasks (TaskScheduled), AsyncCausalityOperation (TraceOperationBegin/End), TaskStops (TaskCompleted).
            const EventKeywords Palavras = (EventKeywords)(0x2 | 0x8 | 0x40);

            protected override void OnEventSourceCreated(EventSource fonte)
            {
                if (fonte.Name == "System.Threading.Tasks.TplEventSource") EnableEvents(fonte, EventLevel.Informational, Palavras);
                else if (fonte.Name == "System.Net.Http") EnableEvents(fonte, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") { Interlocked.Increment(ref requisicoesHttp); return; }
                if (e.EventName == "RequestStop") { Interlocked.Decrement(ref requisicoesHttp); return; }
                var indice = e.PayloadNames?.IndexOf("TaskID") ?? -1;
                if (indice < 0 || e.Payload[indice] is not int tarefa) return;
                switch (e.EventName)
                {
                    case "TaskScheduled":
                        if (trabalhoDaUi.Value) tarefasPendentes[tarefa] = "Task";
                        break;
                    case "TraceOperationBegin":
                        if (trabalhoDaUi.Value) tarefasPendentes[tarefa] = e.Payload[e.PayloadNames.IndexOf("OperationName")] as string;
                        break;
                    case "TaskCompleted":
                    case "TraceOperationEnd":
                        if (tarefasPendentes.TryRemove(tarefa, out _) && tarefasPendentes.IsEmpty)
                            lock (trava) Monitor.PulseAll(trava);
                        break;
                }
            }
        }
    }
}
