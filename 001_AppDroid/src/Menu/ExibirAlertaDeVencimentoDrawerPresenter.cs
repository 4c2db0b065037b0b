/*
 * Presenter that the expiry-alert use case calls from the drawer. One callback starts
 * AlertaDeVencimentoActivity without a transition animation. The other opens the company's payment
 * page, built from its slug, in whichever activity handles the URL. Both are started from the
 * context the caller supplied.
 */
using Android.Content;
using App.Droid.Pagamentos;
using App.Droid.Utils;
using Core.Administrativo.AlertaDeVencimento;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;

namespace App.Droid.Menu
{
    public class ExibirAlertaDeVencimentoDrawerPresenter : IExibirAlertaDeVencimentoPresenter
    {
        private readonly string _slugEmpresa;
        private readonly Context _context;

        public ExibirAlertaDeVencimentoDrawerPresenter(Context context, string slugEmpresa)
        {
            _context = context;
            _slugEmpresa = slugEmpresa;
        }

        public void ApresentarAlertaDeVencimento(int dias)
        {
            var intent = new Intent(_context, typeof(AlertaDeVencimentoActivity));
            intent.AddFlags(ActivityFlags.NoAnimation);
            _context.StartActivity(intent);
        }

        public void EsconderAlertaDeVencimento()
        {
            try
            {
                // If no activity can open the URL, the exception is logged and nothing opens.
                var url = ObterUrlDaAplicacao.Executar($"/{_slugEmpresa}/efetuar_pagamento/");
                _context.StartActivity(UtilsAndroid.CriarAberturaUrl(url));
            }
            catch (ActivityNotFoundException ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }
    }
}
