/*
 * Describes a loading dialog as an immutable value: whether it is shown and its progress text. A
 * change is made by producing a new copy with Copiar.
 */
namespace Core.Infraestrutura.UI
{
    public struct CarregamentoDialogViewState
    {
        public CarregamentoDialogViewState(bool ehVisivel, string textoDoProgresso)
        {
            EhVisivel = ehVisivel;
            TextoDoProgresso = textoDoProgresso;
        }

        public string TextoDoProgresso { get; }

        public bool EhVisivel { get; }

        public CarregamentoDialogViewState Copiar(bool? ehVisivel = null, string textoDoProgresso = null)
        {
            // Each argument left null keeps the current value, so passing null cannot clear the
            // progress text; only the constructor can set it to null.
            return new CarregamentoDialogViewState(ehVisivel ?? EhVisivel, textoDoProgresso ?? TextoDoProgresso);
        }
    }
}
