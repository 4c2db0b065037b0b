/*
 * Holds a title and subtitle for a title bar as ReactiveUI properties, and each setter notifies
 * bound views only when the new value differs from the stored one.
 */
using ReactiveUI;

namespace Core.Infraestrutura.UI
{
    public sealed class BarraDeTituloViewModel : ReactiveObject
    {
        /// <summary>
        /// Both start as empty strings, so an instance built with the parameterless constructor
        /// never exposes null until a caller assigns it.
        /// </summary>
        private string _titulo = string.Empty;
        private string _subtitulo = string.Empty;

        public BarraDeTituloViewModel()
        {
        }

        public BarraDeTituloViewModel(string titulo, string subtitulo)
            : this()
        {
            Titulo = titulo;
            Subtitulo = subtitulo;
        }

        public string Titulo
        {
            get { return _titulo; }
            set { this.RaiseAndSetIfChanged(ref _titulo, value); }
        }

        public string Subtitulo
        {
            get { return _subtitulo; }
            set { this.RaiseAndSetIfChanged(ref _subtitulo, value); }
        }
    }
}
