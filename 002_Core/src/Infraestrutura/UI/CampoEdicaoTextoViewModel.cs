/*
 * Holds a labeled text value for an edit field. Only the constructor can set the label, while
 * Valor is freely writable and notifies bound views when it changes.
 */
using ReactiveUI;

namespace Core.Infraestrutura.UI
{
    public sealed class CampoEdicaoTextoViewModel : ReactiveObject
    {
        private string _label;
        private string _valor;

        /// <summary>
        /// valor defaults to an empty string, so a field created with only a label starts with ""
        /// instead of null.
        /// </summary>
        public CampoEdicaoTextoViewModel(string label, string valor = "")
        {
            Label = label;
            Valor = valor;
        }

        public string Label
        {
            get => _label;
            private set => this.RaiseAndSetIfChanged(ref _label, value);
        }

        public string Valor
        {
            get => _valor;
            set => this.RaiseAndSetIfChanged(ref _valor, value);
        }
    }
}
