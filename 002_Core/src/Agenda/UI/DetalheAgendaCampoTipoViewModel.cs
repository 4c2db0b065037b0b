/*
 * Shows the event type as a detail field labelled "Tipo". The constructor passes the type's
 * display name to the base, then binds later changes of Tipo through ObterNome into Valor, so the
 * shown text follows the property.
 */
using Core.Infraestrutura.UI;
using ReactiveUI;
using System.Reactive.Linq;

namespace Core.Agenda.UI
{
    public class DetalheAgendaCampoTipoViewModel : CampoDetalheViewModel
    {
        private TiposDeEventoEnum _tipo;

        public DetalheAgendaCampoTipoViewModel(TiposDeEventoEnum tipo) : base("Tipo", tipo.ObterNome())
        {
            Tipo = tipo;
            // WhenAnyValue also emits the current value at subscription time, so Valor is
            // rewritten immediately with the same name.
            this.WhenAnyValue(x => x.Tipo)
                .Select(TiposDeEventoEnumExtensions.ObterNome)
                .BindTo(this, x => x.Valor);
        }

        public TiposDeEventoEnum Tipo { get => _tipo; set => this.RaiseAndSetIfChanged(ref _tipo, value); }
    }
}
