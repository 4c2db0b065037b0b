/*
 * Decides whether the logged-in collaborator sees the account's due-date alert, then tells the
 * presenter to show it with a day count or to hide it. Executar chains three checks with
 * short-circuit &&: administrator rights, then loading the account through the gateway, then the
 * day calculation. Each later check reads state that an earlier one stored (conta,
 * diasParaOVencimento), so the order of the checks matters.
 */
using Core.Colaboradores;
using Core.Empresas;
using System;

namespace Core.Administrativo.AlertaDeVencimento
{
    public class MostrarAlertaDeVencimentoUsecase
    {
        private const int DIAS_TRIAL = 7;
        private const int DIAS_ALERTA_VENCIMENTO_CLIENTE = 3;
        private IContaGateway gateway;
        private IExibirAlertaDeVencimentoPresenter presenter;
        private IConta conta;
        private IColaborador colaboradorLogado;
        /// <summary>
        /// Days left until the due date, clamped to zero once it has passed; set by
        /// CalcularDiasParaOVencimento before either alert check reads it.
        /// </summary>
        private int diasParaOVencimento;

        public MostrarAlertaDeVencimentoUsecase(IExibirAlertaDeVencimentoPresenter presenter, IColaborador colaboradorLogado, IContaGateway gateway)
        {
            this.presenter = presenter;
            this.gateway = gateway;
            this.colaboradorLogado = colaboradorLogado;
        }

        public void Executar()
        {
            if (TemPermissao() && DataVencimentoExiste() && DeveExibirAlerta())
            {
                presenter.ApresentarAlertaDeVencimento(diasParaOVencimento);
                return;
            }
            presenter.EsconderAlertaDeVencimento();
        }

        private bool TemPermissao()
        {
            return colaboradorLogado.Administrador;
        }

        private bool DataVencimentoExiste()
        {
            try
            {
                conta = gateway.ObterConta();
                // An unset (default DateTime) due date counts as no due date, so the alert is
                // hidden.
                return conta.DataVencimento != default;
            }
            catch (ContaInexistenteException)
            {
                return false;
            }
        }

        private bool DeveExibirAlerta()
        {
            CalcularDiasParaOVencimento();
            // Paying clients get the alert only in the last 3 days; trial accounts get it in the
            // last 7.
            if (conta.IsCliente)
                return DeveAlertarCliente();
            return DeveAlertarTrial();
        }

        private void CalcularDiasParaOVencimento()
        {
            // Example: a due date 3 days from today gives 3; yesterday gives -1, which is clamped
            // to 0 below, so overdue accounts still get the alert.
            var diferenca = (conta.DataVencimento - DateTime.Today).Days;
            if (diferenca < 0)
            {
                diasParaOVencimento = 0;
                return;
            }

            diasParaOVencimento = diferenca;
        }

        private bool DeveAlertarTrial()
        {
            return diasParaOVencimento <= DIAS_TRIAL;
        }

        private bool DeveAlertarCliente()
        {
            var tempoParaOVencimentoEhDe3Dias = diasParaOVencimento <= DIAS_ALERTA_VENCIMENTO_CLIENTE;
            return tempoParaOVencimentoEhDe3Dias;
        }
    }
}
