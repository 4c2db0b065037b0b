/*
 * Shows the insufficient-flex-balance error dialog for an order. It formats the moved amount,
 * after converting it with the seller-discount total use case, and the creator's current balance
 * for the order's company and represented firm. From these it builds the title and message, then
 * wraps every occurrence of the formatted amount in bold tags. The dialog appears only when the
 * lifecycle owner is at least resumed, and any exception is logged instead of propagating.
 */
using System;
using Android.Text;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using App.Droid.SaldoFlex;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Utils;
using Core.SaldoFlex;
using Core.SaldoFlex.Usecases;
using Core.SaldoFlex.UI.Usecases;
using Core.Sincronizacao;
using Core.Pedidos;

namespace App.Droid.Pedidos.Presenter
{
    public class ExibirResultadoSaldoFlexInsuficientePresenter
    {
        private readonly ILifecycleOwner _lifecycleOwner;
        private readonly FragmentManager _fragmentManager;

        public ExibirResultadoSaldoFlexInsuficientePresenter(ILifecycleOwner lifecycleOwner, FragmentManager fragmentManager)
        {
            _lifecycleOwner = lifecycleOwner;
            _fragmentManager = fragmentManager;
        }

        public void Executar(ResultadoSaldoFlexInsuficiente resultado, Pedido pedido)
        {
            try
            {
                string encargosEDescontosFormatado = ObterSaldoFlexFormatadoUseCase
                    .Executar(ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase
                        .Executar(resultado.ValorMovimentado));
                string saldoDisponivel =
                    ObterSaldoFlexFormatadoUseCase.Executar(ObterSaldoFlexAtualDoColaboradorUseCase.Executar(
                        pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID));
                
                ObterMensagemDeSaldoFlexInsuficienteAoEnviarParaOnlineUseCase.Resultado resultadoMensagemSaldoFlex =
                    ObterMensagemDeSaldoFlexInsuficienteAoEnviarParaOnlineUseCase.Executar(encargosEDescontosFormatado, saldoDisponivel);

                // Replace wraps each occurrence, so the amount is bolded wherever the message
                // repeats it.
                string mensagemNegritada = resultadoMensagemSaldoFlex.Mensagem.Replace(encargosEDescontosFormatado, "<b>" + encargosEDescontosFormatado + "</b>");
                
                // Below Resumed the dialog is skipped, so a result arriving while the screen is
                // paused or stopped shows nothing and is not queued.
                if (_lifecycleOwner.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Resumed))
                {
                    MensagemErroSaldoFlex.Make(resultadoMensagemSaldoFlex.Titulo, mensagemNegritada).Show(_fragmentManager, null);
                }
            }
            catch (Exception e)
            {
                // Errors are logged with the screen name and swallowed, so callers never see a
                // failure from this method.
                DevLogGateway.LogarErro(new FalhaInesperadaException("Falha ao exibir o resultado do saldo flex insuficiente. Tela: EdicaoPedido", e));
            }
        }
    }
}
