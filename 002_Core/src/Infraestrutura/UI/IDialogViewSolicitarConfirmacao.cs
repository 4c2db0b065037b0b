/*
 * Asks the user to confirm and maps the answer to a bool.
 */
using System;
using System.Threading.Tasks;

namespace Core.Infraestrutura.UI
{
    public static class IDialogViewSolicitarConfirmacao
    {
        public static async Task<bool> SolicitarConfirmacao(
            this IDialogView @this,
            string titulo,
            string mensagem,
            string confirmacao,
            string negacao)
        {
            var dialogViewState = DialogViewState.MakeSolicitarConfirmacaoViewState(
                titulo,
                mensagem,
                confirmacao,
                negacao);

            return await SolicitarConfirmacao(@this, dialogViewState);
        }

        public static async Task<bool> SolicitarConfirmacao(this IDialogView @this, DialogViewState viewState)
        {
            try
            {
                // True only when the pressed button has type Positivo. A Negativo button, or a
                // canceled dialog caught below, gives false. Exceptions other than cancellation
                // propagate.
                return (await @this.Show(viewState)).Tipo == DialogButtonType.Positivo;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }
    }
}
