/*
 * Edits an optional time of day in the same way as the date field. SelecionarCommand writes the
 * picked TimeSpan into Valor, and ValorConvertido formats it as hours and minutes.
 */
using System;
using System.Threading.Tasks;

using ReactiveUI;

namespace Core.Infraestrutura.UI
{
    public sealed class CampoEdicaoHoraViewModel : ReactiveObject
    {
        private string _label;
        private TimeSpan? _valor;

        public CampoEdicaoHoraViewModel(string label, TimeSpan? valor = null)
        {
            Label = label;
            Valor = valor;

            SelecionarCommand = ReactiveCommand.CreateFromTask<TimeSpan>(SelecionarAsync);
        }

        public string Label
        {
            get => _label;
            private set => this.RaiseAndSetIfChanged(ref _label, value);
        }

        public TimeSpan? Valor
        {
            get => _valor;
            set => this.RaiseAndSetIfChanged(ref _valor, value);
        }

        public string ValorConvertido => Converter(Valor);

        public ReactiveCommand<TimeSpan, System.Reactive.Unit> SelecionarCommand { get; }

        /// <summary>
        /// Only the Hours and Minutes components are used, each padded to two digits: 9 h 5 min
        /// gives "09:05". Seconds and days are dropped, so 1 day 2 h 30 min also shows "02:30".
        /// Null gives an empty string.
        /// </summary>
        public string Converter(TimeSpan? valor) => valor == null ? string.Empty : $"{valor.Value.Hours:00}:{valor.Value.Minutes:00}";

        private async Task SelecionarAsync(TimeSpan hora)
        {
            Valor = hora;
        }
    }
}
