/*
 * Edits an optional date in a form. SelecionarCommand takes the DateTime picked in the view and
 * stores it in Valor. ValorConvertido formats the current Valor for display. The label is fixed
 * once the constructor sets it.
 */
using System;
using System.Threading.Tasks;

using ReactiveUI;

namespace Core.Infraestrutura.UI
{
    public sealed class CampoEdicaoDataViewModel : ReactiveObject
    {
        private string _label;
        private DateTime? _valor;
        private bool _habilitado = true;

        public CampoEdicaoDataViewModel(string label, DateTime? valor = null)
        {
            Label = label;
            Valor = valor;

            // The picked date arrives as the command parameter, and executing the command is how
            // the view writes a selection back into Valor.
            SelecionarCommand = ReactiveCommand.CreateFromTask<DateTime>(SelecionarAsync);
        }

        public string Label
        {
            get => _label;
            private set => this.RaiseAndSetIfChanged(ref _label, value);
        }

        public DateTime? Valor
        {
            get => _valor;
            set => this.RaiseAndSetIfChanged(ref _valor, value);
        }

        /// <summary>
        /// Recomputed from Valor on every read rather than stored.
        /// </summary>
        public string ValorConvertido => Converter(Valor);

        public bool Habilitado
        {
            get => _habilitado;
            set => this.RaiseAndSetIfChanged(ref _habilitado, value);
        }

        public ReactiveCommand<DateTime, System.Reactive.Unit> SelecionarCommand { get; }

        /// <summary>
        /// Uses the current culture's short date pattern. A null date becomes an empty string
        /// rather than null, so bindings always receive text.
        /// </summary>
        public string Converter(DateTime? valor) => valor?.ToShortDateString() ?? string.Empty;

        private async Task SelecionarAsync(DateTime data)
        {
            Valor = data;
        }
    }
}
