/*
 * Base for list screens that loads records through the subclass's BuscarRegistros on background
 * tasks and hands them back on the main thread through caller callbacks. The full unfiltered load
 * is cached until LimparCache. Text changes are debounced by a one-shot 400 ms timer, and each new
 * search cancels the text searches tracked in _pesquisasAtivas, so only the latest result reaches
 * cbAtualizarListagem. The mask is shown when work starts and removed as each task ends.
 */
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace Core.Infraestrutura
{
    public abstract class ListagemController<T> where T : class, IModel, new()
    {
        private readonly IDeviceContext _context;
        private List<T> _registrosAtuais = new List<T>();
        private Timer _timerPesquisa;
        /// <summary>
        /// The first task fills this with BuscarRegistros(string.Empty). RegistrosCompletos returns
        /// null if the subclass returned something other than a List&lt;T&gt;.
        /// </summary>
        private IEnumerable<T> _registrosCompletos;
        /// <summary>
        /// Each scheduler has a concurrency limit of 1, so tasks of the same kind run one after
        /// another in start order.
        /// </summary>
        private LimitedConcurrencyLevelTaskScheduler _orderedSchedulerPesquisas = new LimitedConcurrencyLevelTaskScheduler(1);
        private LimitedConcurrencyLevelTaskScheduler _orderedSchedulerListagem = new LimitedConcurrencyLevelTaskScheduler(1);
        /// <summary>
        /// Only tasks for non-blank text are tracked here, each paired with the source that can
        /// cancel it.
        /// </summary>
        private Dictionary<Task, CancellationTokenSource> _pesquisasAtivas = new Dictionary<Task, CancellationTokenSource>();

        public ListagemController(IDeviceContext context)
        {
            _context = context;
        }

        public IDeviceContext Context => _context;
        public List<T> RegistrosAtuais { get => _registrosAtuais; set => _registrosAtuais = value; }
        public List<T> RegistrosCompletos => _registrosCompletos as List<T>;

        public void CarregarListagem(string pesquisa, Action<IEnumerable<T>, string> cbAtualizarListagem, Action<string> cbMostrarMascara, Action cbRemoverMascara, TipoPesquisa opcaoPesquisa = TipoPesquisa.Tipo0)
        {
            cbMostrarMascara?.Invoke("Carregando...");
            GerarTaskBuscarRegistros(pesquisa, cbAtualizarListagem, cbMostrarMascara, cbRemoverMascara, opcaoPesquisa);
        }

        public virtual void LimparCache()
        {
            _registrosCompletos = null;
        }

        public void FinalizarPesquisasPendentes()
        {
            // Stops the tracked text searches and any pending debounce timer, and leaves untracked
            // blank-text loads to finish.
            foreach (var pesquisa in _pesquisasAtivas.Keys)
                _pesquisasAtivas[pesquisa].Cancel();
            _pesquisasAtivas.Clear();

            MatarTimerPesquisa();
        }

        private void MatarTimerPesquisa()
        {
            if (_timerPesquisa != null)
            {
                if (_timerPesquisa.Enabled)
                    _timerPesquisa.Stop();
                _timerPesquisa.Dispose();
                _timerPesquisa = null;
            }
        }

        public void TextoPesquisaAlterado(string pesquisa, Action<IEnumerable<T>, string> cbAtualizarListagem, Action<string> cbMostrarMascara, Action cbRemoverMascara, TipoPesquisa opcaoPesquisa = TipoPesquisa.Tipo0)
        {
            // Dropping the previous timer restarts the 400 ms wait, so typing "a", "ab", "abc"
            // less than 400 ms apart runs only the search for "abc".
            MatarTimerPesquisa();

            cbMostrarMascara?.Invoke("Carregando...");

            _timerPesquisa = new Timer(400);
            _timerPesquisa.AutoReset = false;
            _timerPesquisa.Elapsed += (sender, e) => { GerarTaskBuscarRegistros(pesquisa, cbAtualizarListagem, cbMostrarMascara, cbRemoverMascara, opcaoPesquisa); };
            // Elapsed is marshalled through the device context, which must implement
            // ISynchronizeInvoke or this cast throws InvalidCastException.
            _timerPesquisa.SynchronizingObject = (System.ComponentModel.ISynchronizeInvoke)_context;
            _timerPesquisa.Start();
        }

        private void GerarTaskBuscarRegistros(string pesquisa, Action<IEnumerable<T>, string> cbAtualizarListagem, Action<string> cbMostrarMascara, Action cbRemoverMascara, TipoPesquisa opcaoPesquisa)
        {
            // Blank text runs on one single-slot scheduler and text searches run on the other, so
            // loads and searches do not queue behind each other.
            LimitedConcurrencyLevelTaskScheduler orderedScheduler = string.IsNullOrWhiteSpace(pesquisa) ? _orderedSchedulerPesquisas : _orderedSchedulerListagem;

            var cancellationSource = new CancellationTokenSource();
            // Passing the token to the Task constructor makes a search that is cancelled before it
            // starts end as cancelled without calling BuscarRegistrosTask.
            var task = new Task<IEnumerable<T>>(() => BuscarRegistrosTask(pesquisa, cancellationSource.Token, opcaoPesquisa), cancellationSource.Token, TaskCreationOptions.None);
            // ContinueWith without options runs whether the task completed, was cancelled or
            // faulted, so the mask is removed whichever way the task ends.
            task.ContinueWith(result => {
                _context.RunOnMainThread(() => {
                    if (_pesquisasAtivas.ContainsKey(task))
                        _pesquisasAtivas.Remove(task);
                    cbRemoverMascara?.Invoke();
                    try
                    {
                        // Reading Result throws for cancelled or faulted tasks; the empty catch
                        // drops those, and results of cancelled searches are skipped.
                        if (result.Result != null && !cancellationSource.IsCancellationRequested)
                        {
                            _registrosAtuais = result.Result.ToList();
                            cbAtualizarListagem(_registrosAtuais, pesquisa);
                        }
                    }
                    catch { }
                });
            });

            // Every search cancels earlier text searches; only text searches are tracked, so full
            // loads are never cancelled.
            foreach (var pesquisaPendente in _pesquisasAtivas.Keys)
                _pesquisasAtivas[pesquisaPendente].Cancel();
            _pesquisasAtivas.Clear();
            // Whitespace-only text counts as blank here and is not tracked. BuscarRegistrosTask
            // checks only IsNullOrEmpty, so it still queries with the spaces.
            if (!string.IsNullOrWhiteSpace(pesquisa))
            {
                _pesquisasAtivas[task] = cancellationSource;
            }

            task.Start(orderedScheduler);
        }

        /// <summary>
        /// Implemente o método de busca de registros a partir da string de pesquisa informada
        /// </summary>
        public abstract IEnumerable<T> BuscarRegistros(string pesquisa, TipoPesquisa opcaoPesquisa);

        /// <summary>
        /// Implemente o método que verifique se permite adicionar
        /// </summary>
        public abstract bool PermiteAdicionar();

        /// <summary>
        /// Implemente o método que verifique se permite editar
        /// </summary>
        public abstract bool PermiteEditar();

        private IEnumerable<T> BuscarRegistrosTask(string pesquisa, CancellationToken token, TipoPesquisa opcaoPesquisa)
        {
            // The full load is fetched even before a text search, so the cache is ready when the
            // text is later cleared.
            if (_registrosCompletos == null)
                _registrosCompletos = BuscarRegistros(string.Empty, opcaoPesquisa);

            if (!string.IsNullOrEmpty(pesquisa))
            {
                // Returning null for a cancelled search makes the continuation skip the update.
                if (token.IsCancellationRequested)
                    return null;
                // Text searches call BuscarRegistros again with the text instead of filtering the
                // cached list.
                return BuscarRegistros(pesquisa, opcaoPesquisa);
            }

            return _registrosCompletos;
        }
    }
}
