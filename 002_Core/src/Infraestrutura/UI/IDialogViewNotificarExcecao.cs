/*
 * Shows error dialogs and ignores cancellation of the dialog, so callers need no try/catch for it.
 */
using System;
using System.Threading.Tasks;

namespace Core.Infraestrutura.UI
{
    public static class IDialogViewNotificarExcecao
    {
        public static async Task NotificarExcecao(this IDialogView @this, DialogViewState viewState)
        {
            try
            {
                await @this.Show(viewState);
            }
            catch (OperationCanceledException)
            {
                // Não faz nada.
            }
        }

        /// <summary>
        /// Builds a dialog titled Erro inesperado. with the exception's Message and a single Ok
        /// button. Exceptions from Show other than cancellation still propagate.
        /// </summary>
        public static async Task NotificarExcecao(this IDialogView @this, Exception e)
        {
            var viewState = new DialogViewState(
                titulo: "Erro inesperado.",
                mensagem: e.Message,
                positivo: new DialogButtonViewState(
                    texto: "Ok",
                    tipo: DialogButtonType.Positivo));

            await NotificarExcecao(@this, viewState);
        }
    }
}
