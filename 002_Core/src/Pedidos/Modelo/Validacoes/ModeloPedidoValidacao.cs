/*
 * Checks an order against four business rules: blocking of items with poor profitability, the
 * payment condition's minimum value, the seller's discount and surcharge limits, and the flex
 * balance. Each public Validar method returns a (passed, message) pair, and the message is empty
 * on success. The profitability and limit checks store their findings in instance fields, and the
 * message builders read those fields afterwards, so a message method only gives a meaningful
 * result right after the validation that fills its list. Rule data comes from SQLite gateways and
 * from use cases that factories build for each company.
 */
using Core.Colaboradores;
using Core.CondicoesDePagamento;
using Core.Infraestrutura.Utils;
using Core.Pedidos.LimiteDeDesconto;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.SaldoFlex;
using Core.SaldoFlex.Usecases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Core.Pedidos.Modelo.Validacoes
{
    public class ModeloPedidoValidacao
    {
        /// <summary>
        /// Profitability configuration loaded by PossuiBloqueioDeItensRuinsAtivo;
        /// VerificarRentabilidadeDoItem reads it, so the configuration must be loaded before any
        /// item is rated.
        /// </summary>
        IConfiguracaoRentabilidadeStruct _configuracao;
        /// <summary>
        /// Items rated poor in the latest profitability check; PossuiErro and the message builder
        /// read this list, and ValidarBloqueioDeRentabilidadeRuim recreates it on each call.
        /// </summary>
        List<ModeloItemPedido> _itensComErro;

        public (bool, string) ValidarBloqueioDeRentabilidadeRuim(ModeloPedido pedido)
        {
            _itensComErro = new List<ModeloItemPedido>();

            // If either gate fails, the rule does not apply and the order passes without
            // inspecting any item; the second gate also loads _configuracao for the item loop.
            if (!TemPermissaoDeVisualizarRentabilidade(pedido.EmpresaId)) return (true, string.Empty);
            if (!PossuiBloqueioDeItensRuinsAtivo(pedido.Id, pedido.EmpresaId)) return (true, string.Empty);

            VarificarItensComRentabilidadeRuim(pedido);

            if (PossuiErro()) return (false, ObterMensagemDeErroDeItemComRentabilidadeRuim());

            return (true, string.Empty);
        }

        bool TemPermissaoDeVisualizarRentabilidade(int empresaId)
        {
            return PermiteVisualizarRentabilidadeUsecaseFactory
                .Make(empresaId)
                .Executar();
        }

        bool PossuiBloqueioDeItensRuinsAtivo(int pedidoId, int contaId)
        {
            try
            {
                var pedidoGateway = PedidoGatewaySQLiteFactory.Make(contaId);
                var configuracaoRentabilidadeGateway = ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaId);

                // The order yields the ID of its profitability configuration, and that ID is then
                // used to read the configuration itself.
                int idDaConfiguracao = pedidoGateway.ObterConfiguracaoDeRentabilidadeID(pedidoId);
                _configuracao = configuracaoRentabilidadeGateway.ObterPorID(idDaConfiguracao);

                var configuracaoRentabilidadeEntity = new ConfiguracaoRentabilidadeEntity(_configuracao);

                // Blocking applies only when the configuration is active and its flag for blocking
                // poor items is set.
                return configuracaoRentabilidadeEntity.IsAtiva() && _configuracao.BloquearItensRuins;
            }
            catch(ConfiguracaoRentabilidadeInexistenteException)
            {
                // A missing configuration counts as no block, so the order passes this rule.
                return false;
            }
        }

        void VarificarItensComRentabilidadeRuim(ModeloPedido pedido)
        {
            // Items whose price was changed by hand are skipped, so they can never make the order
            // fail this rule.
            foreach (var item in pedido.Itens.Where(i => !i.TevePrecoAlteradoManualmente))
                VerificarRentabilidadeDoItem(item);
        }

        void VerificarRentabilidadeDoItem(ModeloItemPedido item)
        {
            // The seller's discounts and surcharges go in through the list.
            var itemPedido = new ItemPedidoStruct(
                precoFinal: item.PrecoLiquidoCalculado,
                precoMinimo: item.PrecoMinimo,
                produtoPrecoTabela: item.ProdutoPrecoTabela,
                produtoCodigo: item.ProdutoCodigo,
                produtoNome: item.ProdutoNome,
                descontos: item.DescontosEAcrescimosDoVendedor.ToList());

            // The rating uses the configuration held in _configuracao, and only the Ruim band
            // records the item as an error.
            if (RentabilidadeFactoryMethod
                .Make(_configuracao)
                .FaixaDeRentabilidade(itemPedido) == RentabilidadeEnum.Ruim)
            {
                AddItemComRentabilidadeRuim(item);
            }
        }

        void AddItemComRentabilidadeRuim(ModeloItemPedido item)
        {
            _itensComErro.Add(item);
        }

        public bool PossuiErro()
        {
            return _itensComErro.Any();
        }

        public string ObterMensagemDeErroDeItemComRentabilidadeRuim()
        {
            // At most three items are listed. With five poor items the message lists three and
            // ends with "+2 itens"; with four it ends with "+1 item".
            var primeirosItens = _itensComErro.Take(3).ToList();
            var builder = new StringBuilder();

            foreach (var item in primeirosItens)
            {
                // An item whose code is null, empty or blank is shown by its name alone.
                if(string.IsNullOrWhiteSpace(item.ProdutoCodigo))
                    builder.AppendFormat("\n- {0}", item.ProdutoNome);
                else
                    builder.AppendFormat("\n- {0} - {1}", item.ProdutoCodigo, item.ProdutoNome);
            }

            var qtdeItensErro = string.Empty;
            if (_itensComErro.Count > 3)
            {
                // Except also drops duplicates, so the count covers distinct items outside the
                // first three.
                var itensRestantes = _itensComErro.Except(primeirosItens).ToList().Count;
                var textoItem = itensRestantes == 1 ? "item" : "itens";

                qtdeItensErro = $"\n\n+{itensRestantes} {textoItem}";
            }

            return $"O desconto não pode ser aplicado porque a rentabilidade ficou ruim em alguns itens.\n{builder}{qtdeItensErro}";
        }

        public (bool, string) ValidarCondicaoDePagamento(ModeloPedido pedido)
        {
            // An ID of zero or less means no payment condition is set, so there is no minimum to
            // enforce.
            if (pedido.CondicaoPagamentoId <= 0) return (true, string.Empty);

            var condicaoPagamento = CondicaoPagamentoSQLiteGatewayFactory.Make(pedido.EmpresaId).BuscarCondicaoDePagamentoPorID(pedido.CondicaoPagamentoId);
            var totalProdutos = pedido.TotalEmProdutos;

            // Only TotalEmProdutos is compared against the condition's ValorMinimo, and the use
            // case decides whether the total is enough.
            if (VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make().Executar(totalProdutos, condicaoPagamento.ValorMinimo))
                return (true, string.Empty);

            var mensagem = ObterMensagem(condicaoPagamento);
            return (false, mensagem);
        }

        string ObterMensagem(ICondicaoPagamento condicaoPagamento)
        {
            var valorMinimoFormatado = Formatacao.Monetario(condicaoPagamento.ValorMinimo);
            return $"Não é possível realizar esta operação porque o valor mínimo do pedido para a condição de pagamento {condicaoPagamento.Nome} é {valorMinimoFormatado}";
        }

        public (bool, string) ValidarDescontoVendedor(ModeloPedido pedido, int colaboradorId)
        {
            // The list is rebuilt on each call, and the failure message at the end is built from
            // it.
            _itensQueSuperaramLimite = new List<ModeloItemPedido>();

            var permissaoDeVisualizacaoDoLimite = ObterPermissaoDeVisualizacaoLimiteDeDesconto(pedido);
            // These are the collaborator's limits for the order's Representada, and either limit
            // may be null.
            var limiteDoColaborador = ObterLimiteDescontoAcrescimo(pedido, colaboradorId);

            var usecase = ValidarLimiteDeAcrescimoEDescontoUsecaseFactory.Make(pedido.EmpresaId);

            foreach (var item in pedido.Itens)
            {
                // Each item's seller discounts and surcharges are reduced to a single total
                // percentage, which the use case checks against the limits together with the
                // visibility permission.
                var descontoTotalEmPorcentagem = ItemPedido.DescontoEntity.CalcularPercentualDeDescontoTotal(item.DescontosEAcrescimosDoVendedor);
                var resultadoValidacao = usecase.Executar(permissaoDeVisualizacaoDoLimite, limiteDoColaborador, descontoTotalEmPorcentagem);

                // Items that exceed either limit go into the same list, and the flag and limit of
                // that kind are recorded for the message.
                switch (resultadoValidacao.Extrapolou)
                {
                    case LimiteDeDescontoEnum.Acrescimo:
                        AdicionarItemQueSuperouLimiteDeAcrescimo(resultadoValidacao.Limite, item);
                        break;

                    case LimiteDeDescontoEnum.Desconto:
                        AdicionarItemQueSuperouLimiteDeDesconto(resultadoValidacao.Limite, item);
                        break;

                    case LimiteDeDescontoEnum.NaoExtrapolou:
                        break;
                }
            }

            if (!_itensQueSuperaramLimite.Any()) return (true, string.Empty);

            return (false, ObterMensagemDeErroDoLimiteDosItens());
        }

        (decimal? DescontoMaximo, decimal? AcrescimoMaximo) ObterLimiteDescontoAcrescimo(ModeloPedido pedido, int colaboradorId)
        {
            return RepresentadaColaboradorGatewaySQLiteFactory
                .Make()
                .ObterLimiteDeAcrescimoEDesconto(pedido.Representada.Id, colaboradorId);
        }

        static bool ObterPermissaoDeVisualizacaoLimiteDeDesconto(ModeloPedido pedido)
        {
            return PermiteVisualizarLimiteDeDescontoUsecaseFactory.Make(pedido.EmpresaId).Executar();
        }

        /// <summary>
        /// Flag and limit of the last item that exceeded each kind; the message builders read them.
        /// </summary>
        decimal? _limiteDeDesconto, _limiteDeAcrescimo;
        bool _possuiErroDesconto, _possuiErroAcrescimo;

        List<ModeloItemPedido> _itensQueSuperaramLimite;

        void AdicionarItemQueSuperouLimiteDeAcrescimo(decimal? limite, ModeloItemPedido item)
        {
            _limiteDeAcrescimo = limite;
            _possuiErroAcrescimo = true;

            _itensQueSuperaramLimite.Add(item);
        }

        void AdicionarItemQueSuperouLimiteDeDesconto(decimal? limite, ModeloItemPedido item)
        {
            _limiteDeDesconto = limite;
            _possuiErroDesconto = true;

            _itensQueSuperaramLimite.Add(item);
        }

        string ObterMensagemDeErroDoLimiteDosItens()
        {
            var primeirosItens = _itensQueSuperaramLimite.Take(3).ToList();
            var builder = new StringBuilder();

            foreach (var item in primeirosItens)
            {
                // Only an exactly empty code leaves the code out of the line.
                if(item.ProdutoCodigo != "")
                    builder.AppendFormat("\n- {0} - {1}", item.ProdutoCodigo, ObterNomeProduto(item));
                else
                    builder.AppendFormat("\n- {0}", ObterNomeProduto(item));
            }

            var qtdeItensErro = string.Empty;
            if (_itensQueSuperaramLimite.Count > 3)
            {
                var itensRestantes = _itensQueSuperaramLimite.Except(primeirosItens).ToList().Count;
                var textoItem = itensRestantes == 1 ? "item" : "itens";

                qtdeItensErro = $"+{itensRestantes} {textoItem}";
            }

            // When both kinds were exceeded, the message names the surcharge and its limit,
            // because that flag is checked first. When three or fewer items failed, the text ends
            // with blank lines and no count.
            return $"O {ObterNomeDoQueExtrapolou().ToLower()} não pode ser aplicado porque ele é maior que o limite permitido de {ObterLimiteQueExtrapolou()}% em alguns itens.\n{builder}\n\n{qtdeItensErro}";
        }

        private string ObterNomeProduto(ModeloItemPedido item)
        {
            // GradeV3 items show the aggregator product's name before the item's own name.
            if (item.VersaoGrade == VersaoGrade.GradeV3)
                return item.ProdutoAgregadorNome + " - " + item.ProdutoNome;

            return item.ProdutoNome;
        }

        private string ObterNomeDoQueExtrapolou()
        {
            if (_possuiErroAcrescimo) return "Acréscimo";
            if (_possuiErroDesconto) return "Desconto";

            return string.Empty;
        }

        private decimal? ObterLimiteQueExtrapolou()
        {
            if (_possuiErroAcrescimo) return _limiteDeAcrescimo;
            if (_possuiErroDesconto) return _limiteDeDesconto;

            // This fallback applies only when neither flag is set; the message is built only after
            // at least one item was added, and adding an item sets a flag.
            return 0;
        }

        public (bool, string) ValidarSaldoFlex(ModeloPedido pedido, ModeloPedido pedidoOriginal)
        {
            // An order without flex access, or one not yet generated, passes without checking the
            // balance.
            if (!PossuiAcessoAoSaldoFlex(pedido))                                   return (true, string.Empty);
            if (!pedido.Gerado)                                                     return (true, string.Empty);

            var saldoFlexColaborador = ObterSaldoFlexAtualDoColaboradorUseCase
                .Executar(pedido.EmpresaId, pedido.Representada.Id, pedido.CriadorId);

            var totalSaldoFlex = pedido.TotalSaldoFlex;
            var totalSaldoFlexOriginal = pedidoOriginal.TotalSaldoFlex;

            // If the order uses no more flex than the original did, the balance is not touched.
            if (totalSaldoFlex >= totalSaldoFlexOriginal)                           return (true, string.Empty);

            // This difference is negative and is the amount the change takes from the creator's
            // balance. For example, original 100 and new 40 give -60: a balance of 50 leaves -10
            // and fails, while a balance of 70 passes.
            var saldoFlexNecessario = totalSaldoFlex - totalSaldoFlexOriginal;

            if (saldoFlexColaborador + saldoFlexNecessario >= 0)
                return (true, string.Empty);

            var mensagem = ObterMensagem(saldoFlexNecessario, saldoFlexColaborador);

            return (false, mensagem);
        }

        bool PossuiAcessoAoSaldoFlex(ModeloPedido pedido)
        {
            return PossuiAcessoAoSaldoFlexUseCaseFactory
                .Make()
                .Executar(pedido.EmpresaId, pedido.Representada.Id, pedido.CriadorId);
        }

        string ObterMensagem(decimal saldoFlexNecessario, decimal saldoFlexAtual)
        {
            var saldoNecessarioFormatado = ObterSaldoFlexFormatadoUseCase.Executar(saldoFlexNecessario);
            var saldoAtualFormatado = ObterSaldoFlexFormatadoUseCase.Executar(saldoFlexAtual);

            return $"Para alterar este pedido o vendedor deve ter {saldoNecessarioFormatado} de saldo disponível. O saldo atual é de {saldoAtualFormatado}.";
        }
    }
}
