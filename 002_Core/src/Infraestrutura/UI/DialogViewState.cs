/*
 * Immutable description of a dialog: a title, a message, a required positive button and an
 * optional negative one.
 */
namespace Core.Infraestrutura.UI
{
    public class DialogViewState
    {
        /// <summary>
        /// Builds a dialog with only the positive button, so BotaoNegativo stays null.
        /// </summary>
        public DialogViewState(
            string titulo,
            string mensagem,
            DialogButtonViewState positivo)
            : this(titulo, mensagem, positivo, null)
        { }

        public DialogViewState(
            string titulo,
            string mensagem,
            DialogButtonViewState positivo,
            DialogButtonViewState? negativo)
        {
            Titulo = titulo;
            Mensagem = mensagem;
            BotaoPositivo = positivo;
            BotaoNegativo = negativo;
        }

        public string Titulo { get; }
        public string Mensagem { get; }
        public DialogButtonViewState BotaoPositivo { get; }
        public DialogButtonViewState? BotaoNegativo { get; }

        /// <summary>
        /// Each null argument keeps the current value. Copiar can therefore replace the negative
        /// button but cannot remove it.
        /// </summary>
        public DialogViewState Copiar(
            string? titulo = null,
            string? mensagem = null,
            DialogButtonViewState? botaoPositivo = null,
            DialogButtonViewState? botaoNegativo = null)
        {
            return new DialogViewState(
                titulo: titulo ?? Titulo,
                mensagem: mensagem ?? Mensagem,
                positivo: botaoPositivo ?? BotaoPositivo,
                negativo: botaoNegativo ?? BotaoNegativo);
        }

        /// <summary>
        /// Builds a two-button confirmation: confirmacao becomes the Positivo button and negacao
        /// the Negativo one. SolicitarConfirmacao compares the pressed button's type against
        /// Positivo to return true or false.
        /// </summary>
        public static DialogViewState MakeSolicitarConfirmacaoViewState(
            string titulo,
            string mensagem,
            string confirmacao,
            string negacao)
        {
            return new DialogViewState(
                titulo: titulo,
                mensagem: mensagem,
                positivo: new DialogButtonViewState(confirmacao, DialogButtonType.Positivo),
                negativo: new DialogButtonViewState(negacao, DialogButtonType.Negativo));
        }
    }
}
