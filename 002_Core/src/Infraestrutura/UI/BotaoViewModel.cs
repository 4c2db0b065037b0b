/*
 * Wraps a named action for a button binding, with its name, clickability and visibility as
 * notifying properties. ExecutarAsync runs the current AcaoAsync at most once at a time by turning
 * Clicavel off while it runs. Ativar and Desativar swap name, action and visibility together, so
 * one instance can be reused for different actions.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;

using ReactiveUI;

namespace Core.Infraestrutura.UI
{
    public class BotaoViewModel : ReactiveObject
    {
        private string _nome;
        private bool _clicavel = true;
        private bool _visivel = true;
        /// <summary>
        /// Holds the task of the action in progress. It is non-null only while ExecutarAsync is
        /// awaiting, and it is the second guard against overlapping runs.
        /// </summary>
        private Task _acaoTask;

        /// <summary>
        /// Defaults to an action that completes at once, so ExecutarAsync can be called before any
        /// real action is set.
        /// </summary>
        public BotaoViewModel(string nome) : this(nome, () => Task.CompletedTask) { }

        public BotaoViewModel(string nome, Func<Task> acaoAsync)
        {
            Nome = nome;
            AcaoAsync = acaoAsync;
        }

        public Func<Task> AcaoAsync { get; set; }

        public string Nome
        {
            get => _nome;
            set => this.RaiseAndSetIfChanged(ref _nome, value);
        }

        public bool Clicavel
        {
            get => _clicavel;
            set => this.RaiseAndSetIfChanged(ref _clicavel, value);
        }

        public bool Visivel
        {
            get => _visivel;
            set => this.RaiseAndSetIfChanged(ref _visivel, value);
        }

        public async Task ExecutarAsync()
        {
            // A second call made while the first is still awaiting returns at once without running
            // the action, because Clicavel is false and _acaoTask is set.
            if (!Clicavel) return;
            if (_acaoTask != null) return;

            try
            {
                // Clicavel goes off before the action is invoked, so bound views disable the
                // button for the whole run.
                Clicavel = false;
                _acaoTask = AcaoAsync();
                await _acaoTask;
            }
            finally
            {
                // This runs even if AcaoAsync throws, so the button becomes clickable again and
                // the exception still reaches the caller. It also sets Clicavel to true if
                // something else turned it off during the run.
                _acaoTask = null;
                Clicavel = true;
            }
        }

        /// <summary>
        /// Leaves Clicavel untouched, so a button that is unclickable stays unclickable after being
        /// reactivated.
        /// </summary>
        public void Ativar(string nome, Func<Task> acaoAsync)
        {
            Nome = nome;
            AcaoAsync = acaoAsync;
            Visivel = true;
        }

        /// <summary>
        /// Replaces the action with a no-op instead of null, so a later ExecutarAsync on a hidden
        /// button does nothing.
        /// </summary>
        public void Desativar()
        {
            Nome = string.Empty;
            AcaoAsync = () => Task.CompletedTask;
            Visivel = false;
        }
    }
}
