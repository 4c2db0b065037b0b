/*
 * Presents one label and value pair on a detail screen and keeps it visible only while the value
 * has text. The constructor binds a transform of Valor into Visivel, so visibility follows every
 * later change of Valor for the life of the instance.
 */
using System;
using System.Reactive.Linq;

using ReactiveUI;

namespace Core.Infraestrutura.UI
{
    public class CampoDetalheViewModel : ReactiveObject
    {
        private string _nome;
        private string _valor;
        private bool _visivel;
        private bool _iconeVisivel;

        public CampoDetalheViewModel(string nome, string valor = "")
        {
            _visivel = true;
            // IconeVisivel starts true and, unlike Visivel, is not tied to Valor.
            _iconeVisivel = true;

            Nome = nome;
            Valor = valor;

            // WhenAnyValue emits the current Valor at once, so the initial true in _visivel is
            // overwritten here. Constructing with the default "" gives Visivel false, while "abc"
            // keeps it true. A value of only spaces also hides the field. A direct assignment to
            // Visivel lasts only until Valor changes again.
            this.WhenAnyValue(x => x.Valor)
                .Select(v => !string.IsNullOrWhiteSpace(v))
                .BindTo(this, x => x.Visivel);
        }

        public string Nome
        {
            get => _nome;
            set => this.RaiseAndSetIfChanged(ref _nome, value);
        }

        public string Valor
        {
            get => _valor;
            set => this.RaiseAndSetIfChanged(ref _valor, value);
        }

        public bool Visivel
        {
            get => _visivel;
            set => this.RaiseAndSetIfChanged(ref _visivel, value);
        }

        public bool IconeVisivel
        {
            get => _iconeVisivel;
            set => this.RaiseAndSetIfChanged(ref _iconeVisivel, value);
        }

        public Func<string, string> Conversor { get; set; }
    }
}
