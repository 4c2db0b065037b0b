/*
 * Checks an order header before saving, generating, emailing or sending it online. It returns a
 * ResultadoGeracaoPedido whose Status, Mensagem and Valido describe the first rule that failed, or
 * success. Checks run in a fixed order and the first failure ends the run, so the user gets one
 * message at a time. Gateways and use cases are built once in the constructor, several bound to
 * the company logged in to Sessao.sessao. The freight and carrier settings are read again on each
 * call.
 */
using Core.CondicoesDePagamento;
using Core.Configuracoes;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.CamposCustom;
using Core.FormasDePagamento;
using Core.SaldoFlex.Usecases;
using Core.Pedidos.Rentabilidade;
using Core.SaldoFlex;

namespace Core.Infraestrutura.Validacao.Pedido
{
    public class ValidacaoCabecalhoPedido : Interfaces.IValidacaoPedido
    {
        /// <summary>
        /// This one validator serves every length check. ValidarSalvar sets TamanhoMaximo before
        /// each Validar call because the limit differs per field.
        /// </summary>
        private readonly ValidacaoTexto _validacaoTexto;
        private readonly ICondicaoPagamentoGateway _condicaoPagamentoGateway;
        private readonly ConfiguracoesGateway _configuracoesGateway;
        private readonly Core.SaldoFlex.Usecases.PossuiAcessoAoSaldoFlexUseCase _possuiAcessoAoSaldoFlexUsecase;
        private readonly ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecase _validarBloqueioDeRentabilidadeRuimNoPedidoUsecase;
        private readonly FormaDePagamentoGatewaySQLite _formaPagamentoGateway;

        /// <summary>
        /// Reads Sessao.sessao.EmpresaLogada here, so a logged-in company must exist before
        /// construction. The payment-condition and profitability checks stay tied to that company
        /// for the object's lifetime.
        /// </summary>
        public ValidacaoCabecalhoPedido()
        {
            _validacaoTexto = new ValidacaoTexto();
            _condicaoPagamentoGateway = CondicoesDePagamento.CondicaoPagamentoSQLiteGatewayFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _configuracoesGateway = ConfiguracoesGatewayFactory.Make();
            _possuiAcessoAoSaldoFlexUsecase = Core.SaldoFlex.Usecases.PossuiAcessoAoSaldoFlexUseCaseFactory.Make();
            _validarBloqueioDeRentabilidadeRuimNoPedidoUsecase = ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            _formaPagamentoGateway = FormaDePagamentoGatewaySQLiteFactory.Make();
        }

        /// <summary>
        /// Save-time checks cover the payment condition text (up to 100 characters), then custom
        /// fields, then additional information (up to 500). ValidacaoTexto returns null when a
        /// field passes.
        /// </summary>
        public ResultadoGeracaoPedido ValidarSalvar(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido)
        {
            var pedido = cabecalhoDoPedido.Pedido;
            _validacaoTexto.TamanhoMaximo = 100;
            var resultadoTeste = _validacaoTexto.Validar(pedido.CondicaoPagamento);
            if (!string.IsNullOrWhiteSpace(resultadoTeste?.Erro))
                return new ResultadoGeracaoPedido(StatusGeracaoPedido.TamanhoMaximoExcedido, "Cond.Pagto: " + resultadoTeste.Erro, false);

            var (isValido, resultado) = ValidadorCampoCustom.ValidarSalvar(cabecalhoDoPedido);
            if (!isValido)
                return resultado;

            _validacaoTexto.TamanhoMaximo = 500;
            resultadoTeste = _validacaoTexto.Validar(pedido.InformacoesAdicionais);

            if (!string.IsNullOrWhiteSpace(resultadoTeste?.Erro))
                return new ResultadoGeracaoPedido(StatusGeracaoPedido.TamanhoMaximoExcedido, "Informações Adicionais: " + resultadoTeste.Erro, false);

            return new ResultadoGeracaoPedido(StatusGeracaoPedido.Sucesso, string.Empty, true);
        }

        /// <summary>
        /// Virtual so subclasses can change generation rules. Order: payment condition, carrier,
        /// freight, zero-quantity items, empty order, custom fields, flex balance, zero-price
        /// block, profitability block, payment form.
        /// </summary>
        public virtual ResultadoGeracaoPedido ValidarGerarPedido(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido)
        {
            var pedido = cabecalhoDoPedido.Pedido;

            var resultadoValidacaoPagamento = ValidarGerarPedidoCondicaoDePagamento(pedido);

            if (resultadoValidacaoPagamento != null)
                return resultadoValidacaoPagamento;

            // The carrier and freight helpers return true when valid. The zero-price and
            // payment-form helpers below return true when blocked, and so does the profitability
            // use case. Read each flag by its helper.
            var (resultadoDavalidacaoDaTransportadora, resultadoDaValidacao) = ValidarTransportadoraDoPedido(pedido);

            if (!resultadoDavalidacaoDaTransportadora)
                return resultadoDaValidacao;

            var (resultadoDaValidacaoDoFrete, resultadoDaValidacaoDoFreteGeral) = ValidarFreteDoPedido(pedido);

            if (!resultadoDaValidacaoDoFrete)
                return resultadoDaValidacaoDoFreteGeral;

            var resultadoDaValidacaoDoItemComQuantidadeZerada = ValidarItemComQuantidadeZeradaNoPedido(pedido);

            if (resultadoDaValidacaoDoItemComQuantidadeZerada != null)
                return resultadoDaValidacaoDoItemComQuantidadeZerada;

            if (pedido.Itens.None())
                return new ResultadoGeracaoPedido()
                {
                    Status = StatusGeracaoPedido.SemItens,
                    Mensagem = "Insira no mínimo 1 item no orçamento.",
                    Valido = false
                };

            var (isValido, resultado) = ValidadorCampoCustom.ValidarGerarPedido(cabecalhoDoPedido);
            if (!isValido)
                return resultado;

            // The flex balance is checked only when the use case grants access for this order's
            // company, represented firm and creator; otherwise the step is skipped.
            if (_possuiAcessoAoSaldoFlexUsecase.Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID))
            {
                var (isValidoSaldoFlex, valorSaldoFlex) = ValidarSaldoFlex(pedido);

                if (!isValidoSaldoFlex)
                    return new ResultadoGeracaoPedido()
                    {
                        Status = StatusGeracaoPedido.SemSaldoFlexSuficiente,
                        Mensagem = ObterSaldoFlexFormatadoUseCase.Executar(valorSaldoFlex),
                        Valido = false
                    };
            }

            // Here true means the zero-price block applies, and its prepared result is returned.
            var (isValidoTabelaDePrecoZerada, resultadoBloqueioTabelaDePrecoZerada) = ValidarBloqueioTabelaDePrecoZerada(pedido);
            if (isValidoTabelaDePrecoZerada)
                return resultadoBloqueioTabelaDePrecoZerada;

            var (bloqueioRentabilidadeRuim, mensagem) = ValidarBloqueioDeItensComRentabilidadeRuim(pedido);
            if (bloqueioRentabilidadeRuim)
                return new ResultadoGeracaoPedido()
                {
                    Status = StatusGeracaoPedido.BloqueioDeItemComRentabilidadeRuim,
                    Mensagem = mensagem,
                    Valido = false
                };
            
            var (bloqueioFormaDePagamentoNaoSelecionada, resultadoPedidoSemFormaPagamentoSelecionada) = ValidarSelecaoFormaPagamento(pedido);
            if (bloqueioFormaDePagamentoNaoSelecionada)
                return resultadoPedidoSemFormaPagamentoSelecionada;

            return new ResultadoGeracaoPedido()
            {
                Status = StatusGeracaoPedido.Sucesso,
                Mensagem = "O pedido foi gerado com sucesso.",
                Valido = true
            };
        }

        /// <summary>
        /// Returns null when no zero-quantity item is found. Otherwise it logs the order and item
        /// identifiers through DevLogGateway, then returns a blocking result naming the product.
        /// </summary>
        private static ResultadoGeracaoPedido ValidarItemComQuantidadeZeradaNoPedido(Pedidos.Pedido pedido)
        {
            var itemPedidoComQuantidadeZerada = PedidoService.RetornarItemPedidoComQuantidadeZerada(pedido.Itens);

            if (itemPedidoComQuantidadeZerada != null)
            {
                DevLogGateway.LogarErro(new System.Exception($"Pedido possui item com quantidade zerada - ValidacaoCabecalhoPedido"), new System.Collections.Generic.Dictionary<string, string>
                {
                    { "ID Pedido", pedido.ID.ToString() },
                    { "Número Pedido", pedido.Numero.ToString() },
                    { "ID Online Pedido", pedido.OnlineID.ToString() },
                    { "Número Online Pedido", pedido.OnlineNumero.ToString() },
                    { "ID Item", itemPedidoComQuantidadeZerada.ID.ToString() },
                    { "ID Produto", itemPedidoComQuantidadeZerada.ProdutoID.ToString() },
                    { "Nome Produto", itemPedidoComQuantidadeZerada.ProdutoNome },
                });
                
                return new ResultadoGeracaoPedido()
                {
                    Status = StatusGeracaoPedido.ItemComQuantidadeZerada,
                    Mensagem = $"O item '{itemPedidoComQuantidadeZerada.ProdutoNome}' possui quantidade zerada. Realize o ajuste para concluir a operação.",
                    Valido = false
                };
            }

            return null;
        }

        /// <summary>
        /// A payment form is demanded only when the gateway reports that one exists. A
        /// FormaPagamentoID of 0 counts as not selected, and the result is (true, message) when
        /// blocked.
        /// </summary>
        private (bool, ResultadoGeracaoPedido) ValidarSelecaoFormaPagamento(Pedidos.Pedido pedido)
        {
            if (_formaPagamentoGateway.ExisteFormaDePagamento() && pedido.FormaPagamentoID == 0)
            {
                return (true, new ResultadoGeracaoPedido()
                {
                    Status = StatusGeracaoPedido.SemFormaPagamento,
                    Mensagem = "Você deve preencher a forma de pagamento do pedido.",
                    Valido = false
                });
            }

            return (false, null);
        }

        /// <summary>
        /// Result is (blocked, message) from the use case built for the logged-in company.
        /// </summary>
        private (bool, string) ValidarBloqueioDeItensComRentabilidadeRuim(IPedido pedido)
        {
            return _validarBloqueioDeRentabilidadeRuimNoPedidoUsecase.Executar(pedido);
        }

        /// <summary>
        /// A discount value of zero or more consumes no flex balance and passes. A negative value
        /// is added to the allowed balance: allowed 100 with discount -150 gives -50 and fails,
        /// while discount -80 gives 20 and passes. On failure the reported amount is the absolute
        /// value of pedido.TotalSaldoFlex, with null read as 0.
        /// </summary>
        private (bool, decimal) ValidarSaldoFlex(IPedido pedido)
        {
            var saldoFlexPermitido = ObterSaldoFlexAtualDoColaboradorParaValidacaoDePedidoUseCase.Executar(pedido.ID);
            var valorDesconto = Core.SaldoFlex.Usecases.ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(pedido);

            if (valorDesconto >= 0)
                return (true, 0);

            var valorUtilizado = saldoFlexPermitido + valorDesconto;

            if (valorUtilizado < 0)
                return (false, System.Math.Abs(pedido.TotalSaldoFlex.GetValueOrDefault()));

            return (true, 0);
        }

        private (bool, ResultadoGeracaoPedido) ValidarFreteDoPedido(Pedidos.Pedido pedido)
        {
            // A missing setting or text that bool.TryParse rejects leaves freteObrigatorio false,
            // making freight optional.
            bool.TryParse(_configuracoesGateway.ObterConfiguracaoParaFreteObrigatorio(Sessao.sessao.EmpresaLogada.ID)?.Valor, out var freteObrigatorio);

            var freteNaoPreenchido = FreteNaoFoiPreenchido(pedido);

            if (freteObrigatorio && freteNaoPreenchido)
                return (false, new ResultadoGeracaoPedido()
                {
                    Status = StatusGeracaoPedido.SemFreteObrigatorio,
                    Mensagem = "Informe o valor do frete.",
                    Valido = false
                });

            return (true, null);
        }

        /// <summary>
        /// Null or negative freight counts as not filled. Zero counts as filled, so a zero-freight
        /// order meets the required-freight rule.
        /// </summary>
        private bool FreteNaoFoiPreenchido(Pedidos.Pedido pedido)
        {
            if (pedido.ValorFrete.HasValue)
                return pedido.ValorFrete.Value < 0;

            return true;
        }

        /// <summary>
        /// Email sending applies exactly the online-sending rules.
        /// </summary>
        public ResultadoGeracaoPedido ValidarEnviarPorEmail(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido)
        {
            return ValidarEnviarPedidoOnline(cabecalhoDoPedido);
        }

        /// <summary>
        /// A generated order must pass every generation check again. An ungenerated one only has to
        /// be free of zero-quantity items.
        /// </summary>
        public ResultadoGeracaoPedido ValidarEnviarPedidoOnline(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido)
        {
            var pedido = cabecalhoDoPedido.Pedido;

            if (pedido.Gerado)
                return ValidarGerarPedido(cabecalhoDoPedido);

            var resultadoDaValidacaoDoItemComQuantidadeZerada = ValidarItemComQuantidadeZeradaNoPedido(pedido);

            if (resultadoDaValidacaoDoItemComQuantidadeZerada != null)
                return resultadoDaValidacaoDoItemComQuantidadeZerada;

            return new ResultadoGeracaoPedido()
            {
                Status = StatusGeracaoPedido.Sucesso,
                Mensagem = "O pedido pode ser enviado online.",
                Valido = true
            };
        }

        /// <summary>
        /// Public, so the check can be run on its own. If the represented firm has pre-registered
        /// conditions, an ID must be chosen, with 0 meaning none; otherwise the free text must be
        /// non-blank. Returns null when valid.
        /// </summary>
        public ResultadoGeracaoPedido ValidarGerarPedidoCondicaoDePagamento(IPedido pedido)
        {
            var representadaPossuiCondicoesPreCadastradas = _condicaoPagamentoGateway.PossuiCondicoesPreCadastradas(pedido.RepresentadaID);
            bool condicaoPagamentoPossuiErro;

            if (representadaPossuiCondicoesPreCadastradas)
                condicaoPagamentoPossuiErro = pedido.CondicaoPagamentoID == 0;
            else
                condicaoPagamentoPossuiErro = string.IsNullOrWhiteSpace(pedido.CondicaoPagamento);

            if (condicaoPagamentoPossuiErro)
                return new ResultadoGeracaoPedido()
                {
                    Status = StatusGeracaoPedido.SemCondicaoPagamento,
                    Mensagem = "Informe a condição de pagamento.",
                    Valido = false
                };

            return null;
        }

        private (bool, ResultadoGeracaoPedido) ValidarTransportadoraDoPedido(Pedidos.Pedido pedido)
        {
            // Same pattern as freight: the setting is read per call, and a missing or unparsable
            // value means a carrier is not required.
            bool.TryParse(_configuracoesGateway.BuscarConfiguracoesParaTransportadoraObrigatoria(Sessao.sessao.EmpresaLogada.ID)?.Valor, out var transportadoraObrigatoria);

            var transportadoraNaoPreenchida = TransportadoraNaoFoiPreenchida(pedido);

            if (transportadoraObrigatoria && transportadoraNaoPreenchida)
                return (false, new ResultadoGeracaoPedido()
                {
                    Status = StatusGeracaoPedido.SemTransportadoraObrigatoria,
                    Mensagem = "Informe uma transportadora.",
                    Valido = false
                });

            return (true, null);
        }

        private (bool, ResultadoGeracaoPedido) ValidarBloqueioTabelaDePrecoZerada(Pedidos.Pedido pedido)
        {
            // The use case is created on every call rather than in the constructor. A true result
            // from Executar on the items yields the block.
            var verificaBloqueioTabelaDePrecoZerada = Core.Pedidos.TabelaPrecoZerada.ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCaseFactory.Make();

            if (verificaBloqueioTabelaDePrecoZerada.Executar(pedido.Itens))
            {
                return (true, new ResultadoGeracaoPedido()
                {
                    Status = StatusGeracaoPedido.BloqueioDeVendaProdutosComPrecoZerado,
                    Mensagem = "Não é possível gerar o pedido pois existem itens com preço zerado.",
                    Valido = false
                });
            }

            return (false, null);
        }

        private bool TransportadoraNaoFoiPreenchida(Pedidos.Pedido pedido)
        {
            // A TransportadoraID of 0 counts as no carrier chosen.
            return pedido.TransportadoraID == 0;
        }
    }
}
