/*
 * Validates a batch of discounts or increases before they are applied to an order, and shows the
 * message of the first rule that fails. Executar checks the seller's flex balance first, then the
 * minimum value for the payment condition, then the percentage limits and finally the
 * profitability block. estaAdicionando picks the add or replace variant. Each rule use case is
 * built per call with the session's company ID and reports into a presenter held by this instance,
 * whose error flags are read right after.
 */
using System.Collections.Generic;
using Core.CondicoesDePagamento;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos.LimiteDeDesconto;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.SaldoFlex.UI.Presenters;
using Core.SaldoFlex.UI.Usecases;

namespace Core.Pedidos.DescontosEAcrescimosEmLote
{
    public class ValidarDescontosEAcrescimosEmLoteUseCase
    {
        /// <summary>
        /// Supplied by the caller; used only by the flex balance check.
        /// </summary>
        private readonly ISaldoFlexInsuficientePresenter _saldoFlexInsuficientePresenter;
        /// <summary>
        /// Shared by the add and replace profitability checks, which both read PossuiErro and
        /// ObterMensagemDeErro from it.
        /// </summary>
        private readonly IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter _validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter;
        /// <summary>
        /// Receives the minimum-value result and shows its own error message.
        /// </summary>
        private readonly IValidarValorMinimoPresenter _validarValorMinimoPresenter;
        /// <summary>
        /// Concrete type rather than an interface. The add and replace limit checks share it and
        /// read its PossuiErroAcrescimo and PossuiErroDesconto flags.
        /// </summary>
        private readonly ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter;

        public ValidarDescontosEAcrescimosEmLoteUseCase(
            ISaldoFlexInsuficientePresenter saldoFlexInsuficientePresenter,
            IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter,
            IValidarValorMinimoPresenter validarValorMinimoPresenter, 
            ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter)
        {
            _saldoFlexInsuficientePresenter = saldoFlexInsuficientePresenter;
            _validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter = validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter;
            _validarValorMinimoPresenter = validarValorMinimoPresenter;
            _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter = validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter;
        }

        public bool Executar(Pedido pedido, List<decimal> descontosOuAcrescimos, bool estaAdicionando)
        {
            // && short-circuits: if the flex balance check fails, no other rule runs, and only
            // that check's handling applies.
            return 
                ValidarSaldoFlexDoVendedorParaOPedido(pedido) && 
                ValidarLimiteDeAcrescimosOuDescontos(pedido, descontosOuAcrescimos, estaAdicionando);
        }
        
        private bool ValidarSaldoFlexDoVendedorParaOPedido(Pedido pedido)
        {
            return ValidarEApresentarErroDoSaldoFlexDoVendedorAoEditarPedidoUseCase.Executar(_saldoFlexInsuficientePresenter, pedido);
        }
        
        private bool ValidarLimiteDeAcrescimosOuDescontos(Pedido pedido, List<decimal> descontosOuAcrescimos, bool estaAdicionando)
        {
            // The limit checks get one summed percentage for the whole list, while the
            // minimum-value and profitability checks get the list itself.
            var percentualSomado = new DescontoEntity().SomarPercentuaisDeDesconto(descontosOuAcrescimos);

            // Evaluated before branching, so it runs in both modes and shows its message itself;
            // when it fails, && skips the limit and profitability checks.
            var validarValorMinimo = ValidarValorMinimoParaCondicaoDePagamento(pedido, descontosOuAcrescimos, estaAdicionando);

            // Both branches use the same order of checks and differ only in which limit and
            // profitability use cases run.
            if (estaAdicionando)
                return validarValorMinimo 
                       && ValidarAdicaoDeAcrescimosOuDescontos(pedido, percentualSomado) 
                       && ValidarAdicaoDeDescontosParaRentabilidadeRuim(pedido, descontosOuAcrescimos);
                    
            return validarValorMinimo
                   && ValidarSubstituicaoDeAcrescimosOuDescontos(pedido, percentualSomado)
                   && ValidarSubstituicaoDeDescontosParaRentabilidadeRuim(pedido, descontosOuAcrescimos);
        }

        private bool ValidarAdicaoDeAcrescimosOuDescontos(Pedido pedido,
            decimal percentualDeAcrescimosOuDescontos)
        {
            // The use case reports into the shared presenter instead of returning a result, which
            // is why the flags are read from the presenter on the next line.
            ValidarAdicaoDeAcrescimoEDescontoNosItensDoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter)
                .Executar(pedido.ID, Sessao.sessao.ColaboradorId, pedido.RepresentadaID,
                    percentualDeAcrescimosOuDescontos);
                
            // An error on either the increase side or the discount side fails the whole batch.
            var error = _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter.PossuiErroAcrescimo
                        || _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter.PossuiErroDesconto;
                
            if (error)
            {
                // The presenter shows its own message, unlike the profitability checks, which
                // build an alert here.
                _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter.ExibirMensagemDeErro();
            }
                
            return !error;
        }

        private bool ValidarSubstituicaoDeDescontosParaRentabilidadeRuim(Pedido pedido, List<decimal> todosOsAcrescimosOuDescontos)
        {
            // Receives the full list rather than the summed percentage, so the profitability rule
            // sees each entry.
            ValidarBloqueioDeRentabilidadeRuimAoSubstituirDescontosNoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter)
                .Executar(pedido.ID, todosOsAcrescimosOuDescontos);

            var error = _validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter.PossuiErro();

            if (error)
            {
                // The message comes from the presenter but is shown through a new alert view with
                // a fixed title and button text.
                AlertViewFactory.Make().ExibirMensagem("Atenção!", _validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter.ObterMensagemDeErro(), "Entendi");
            }

            return !error;
        }

        private bool ValidarSubstituicaoDeAcrescimosOuDescontos(Pedido pedido,
            decimal percentualDeAcrescimosOuDescontos)
        {
            // The replace variant gets no order ID, only the employee, the represented company and
            // the summed percentage.
            ValidarSubstituicaoDeAcrescimoEDescontoNosItensDoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter)
                .Executar(Sessao.sessao.ColaboradorId, pedido.RepresentadaID, percentualDeAcrescimosOuDescontos);

            var error = _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter.PossuiErroAcrescimo
                        || _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter.PossuiErroDesconto;
                
            if (error)
            {
                _validarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter.ExibirMensagemDeErro();
            }
                
            return !error;
        }

        private bool ValidarAdicaoDeDescontosParaRentabilidadeRuim(Pedido pedido, List<decimal> todosOsAcrescimosOuDescontos)
        {
            // The add variant gets the order ID and the full list, just as the replace variant
            // does.
            ValidarBloqueioDeRentabilidadeRuimAoAdicionarDescontosNoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter)
                .Executar(pedido.ID, todosOsAcrescimosOuDescontos);

            var error = _validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter.PossuiErro();

            if (error)
            {
                AlertViewFactory.Make().ExibirMensagem("Atenção!", _validarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter.ObterMensagemDeErro(), "Entendi");
            }

            return !error;
        }

        private bool ValidarValorMinimoParaCondicaoDePagamento(Pedido pedido, List<decimal> todosOsAcrescimosOuDescontos, bool estaAdicionando)
        {
            // Passes the payment condition ID, the full list, the order and estaAdicionando to the
            // use case, which records the outcome in the presenter.
            ValidarValorMinimoNaAdicaoDeDescontoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _validarValorMinimoPresenter)
                .Executar(pedido.CondicaoPagamentoID, todosOsAcrescimosOuDescontos, pedido, estaAdicionando);

            var error = _validarValorMinimoPresenter.PossuiErro();

            if (error)
            {
                // The caller's presenter shows the error itself, so the message looks like the one
                // from the minimum-value modal it was built with.
                _validarValorMinimoPresenter.MostrarMensagemDeErro();
            }

            return !error;
        }

    }
}
