/*
 * Implements the core presenter for an insufficient flex balance by showing a CustomDialog of type
 * Ok with the given title and message, built on the Context passed to the constructor.
 */
using Android.Content;
using App.Droid.Utils;
using Core.SaldoFlex.UI.Presenters;

namespace App.Droid.SaldoFlex.Presenters
{
    public class SaldoFlexInsuficientePresenter: ISaldoFlexInsuficientePresenter
    {
        private readonly Context _context;

        public SaldoFlexInsuficientePresenter(Context context)
        {
            _context = context;
        }
            
        public void Apresentar(string titulo, string mensagem)
        {
            new CustomDialog(
                context: _context,
                tipo: TipoDialog.Ok,
                titulo: titulo,
                mensagem: mensagem
            ).Show();
        }
    }
}
