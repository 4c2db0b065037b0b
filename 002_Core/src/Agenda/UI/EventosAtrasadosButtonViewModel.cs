/*
 * Holds the state of the agenda button that opens the overdue events. Bindings set up in the
 * constructor derive Habilitado, Visivel and Texto from the inputs AbaSelecionada and Quantidade
 * and from the click flag. Callers change only those inputs, through NotificarClique and
 * Reiniciar.
 */
using ReactiveUI;
using System.Reactive.Linq;

namespace Core.Agenda.UI
{
    public class EventosAtrasadosButtonViewModel : ReactiveObject
    {
        public const string TextoPadrao = "Ver eventos atrasados";
        AbaDaListagemAgendaEnum _abaSelecionada;
        bool _visivel;
        int _quantidade;
        bool _usuarioSolicitouOsEventosAtrasados;
        bool _habilitado = true;
        string _texto = TextoPadrao;

        public EventosAtrasadosButtonViewModel()
        {
            InitBindings();
        }

        public bool Visivel
        {
            get => _visivel;
            private set => this.RaiseAndSetIfChanged(ref _visivel, value);
        }

        public AbaDaListagemAgendaEnum AbaSelecionada
        {
            get => _abaSelecionada;
            set => this.RaiseAndSetIfChanged(ref _abaSelecionada, value);
        }

        public bool Habilitado
        {
            get => _habilitado;
            private set => this.RaiseAndSetIfChanged(ref _habilitado, value);
        }

        public string Texto
        {
            get => _texto;
            private set => this.RaiseAndSetIfChanged(ref _texto, value);
        }

        public int Quantidade
        {
            get => _quantidade;
            set => this.RaiseAndSetIfChanged(ref _quantidade, value);
        }

        public bool UsuarioSolicitouOsEventosAtrasados
        {
            get => _usuarioSolicitouOsEventosAtrasados;
            private set => this.RaiseAndSetIfChanged(ref _usuarioSolicitouOsEventosAtrasados, value);
        }

        public void Reiniciar()
        {
            // Clearing the flag enables the button again, and setting the count to zero hides it
            // and restores the default text.
            UsuarioSolicitouOsEventosAtrasados = false;
            Quantidade = 0;
        }

        public void NotificarClique()
        {
            UsuarioSolicitouOsEventosAtrasados = true;
        }

        void InitBindings()
        {
            BindHabilitado();
            BindVisivel();
            BindTexto();
        }

        void BindHabilitado()
        {
            // The button becomes disabled once the user clicks it and stays disabled until
            // Reiniciar.
            this.WhenAnyValue(vm => vm.UsuarioSolicitouOsEventosAtrasados)
                .Select(value => !value)
                .BindTo(this, vm => vm.Habilitado);
        }
        void BindVisivel()
        {
            this.WhenAnyValue(vm => vm.AbaSelecionada, vm => vm.Quantidade)
                .Select(args =>
                {
                    (var abaSelecionada, var quantidade) = args;
                     // Any tab other than Programados hides the button regardless of the count.
                     if (abaSelecionada != AbaDaListagemAgendaEnum.Programados)
                        return false;

                    // On Programados, a count of 0 hides the button and a count of 3 shows it;
                    // negative counts also hide it.
                    return quantidade >= 1;
                })
                .BindTo(this, vm => vm.Visivel);
        }

        void BindTexto()
        {
            this.WhenAnyValue(vm => vm.Quantidade)
                .Select(ObterTexto)
                .BindTo(this, vm => vm.Texto);
        }

        /// <summary>
        /// A count of 0 gives the default text and 1 gives the singular form. Any other value,
        /// negative ones included, gives the plural with the number, for example 5 gives "Ver 5
        /// eventos atrasados".
        /// </summary>
        public static string ObterTexto(int quantidade)
        {
            switch (quantidade)
            {
                case 0:
                    return TextoPadrao;
                case 1:
                    return "Ver evento atrasado";
                default:
                    return $"Ver {quantidade} eventos atrasados";
            }
        }
    }
}
