/*
 * Builds the options for an order's payment-condition selector. The order's company, client,
 * current condition and product total are copied at construction and again by AtualizarDados, so
 * Consultar works on that snapshot until the next update. Consultar gets the conditions for those
 * ids, checks each one's minimum against the stored total, and marks as selected the condition
 * whose id equals the order's. ValorInicial is static and builds the starting option directly from
 * an order.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Pedidos;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;

public class ConsultarOpcoesCondicaoDePagamento : IConsultarOpcoes
{
    int _representadaId;
    int _clienteId;
    int _condicaoPagamentoId;
    decimal _totalEmProdutos;

    List<OptionModel> _itensSelecionados = new();

    public ConsultarOpcoesCondicaoDePagamento(List<OptionModel> itensSelecionados, Pedido pedido)
    {
        _itensSelecionados = itensSelecionados;
        _representadaId = pedido.RepresentadaID;
        _clienteId = pedido.ClienteID;
        _condicaoPagamentoId = pedido.CondicaoPagamentoID;
        _totalEmProdutos = pedido.TotalEmProdutos();
    }

    private static string ObterTextoASerApresentado(Core.CondicoesDePagamento.ICondicaoPagamento condicao, bool condicaoEhValida)
    {
        return Core.CondicoesDePagamento.FormatarLabelCondicaoDePagamento.Formatar(condicao, !condicaoEhValida);
    }

    private bool VerificarSeCondicaoEhValida(VerificarValorMinimoCondicaoDePagamentoUsecase valorMinimoUseCase, Core.CondicoesDePagamento.ICondicaoPagamento condicaoPagamento, decimal totalSemIPIST)
    {
        return valorMinimoUseCase.Executar(totalSemIPIST, condicaoPagamento.ValorMinimo);
    }

    public List<OptionModel> Consultar()
    {
        var condicoes = NovoObterCondicoesDePagamentoUsecaseFactory.Make().Executar(_representadaId, _clienteId, _condicaoPagamentoId);
        var valorMinimoCondicaoDePagamentoUseCase = VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make();

        // Selection here follows the order's condition id, not the list set through
        // AtualizarSelecionados. The minimum-value result is used twice: the label marks the
        // condition when the check fails, and the result is also passed as the option's last
        // argument.
        return condicoes.Select((x, i) =>
        {
            var condicaoEhValida = VerificarSeCondicaoEhValida(valorMinimoCondicaoDePagamentoUseCase, x, _totalEmProdutos);
            return new OptionModel(x.ID, ObterTextoASerApresentado(x, condicaoEhValida), x.ID == _condicaoPagamentoId, condicaoEhValida);
        }).ToList();
    }

    public List<OptionModel> BuscarSelecionados() => _itensSelecionados;

    public void AtualizarDados(Pedido pedido, bool ehParaLimpar = false)
    {
        // Clear empties the list object in place rather than replacing it, so a caller still
        // holding the list passed to the constructor or to AtualizarSelecionados sees it emptied
        // too.
        if (ehParaLimpar) _itensSelecionados.Clear();
        _representadaId = pedido.RepresentadaID;
        _clienteId = pedido.ClienteID;
        _condicaoPagamentoId = pedido.CondicaoPagamentoID;
        _totalEmProdutos = pedido.TotalEmProdutos();
    }

    public void AtualizarSelecionados(List<OptionModel> options) => _itensSelecionados = options;

    public static OptionModel ValorInicial(Pedido pedido)
    {
        if (pedido.CondicaoPagamentoID == 0)
            return null;

        // An id of 0 has already returned null, so no query runs in that case. Otherwise the
        // condition is loaded only for its minimum value, which the label shows beside the name
        // stored on the order.
        var condicoesPagamentos = NovoObterCondicoesDePagamentoUsecaseFactory.Make().Executar(pedido.CondicaoPagamentoID);
        var opcao = new OptionModel(pedido.CondicaoPagamentoID, pedido.CondicaoPagamento, true, false)
        {
            Text = Core.CondicoesDePagamento.FormatarLabelCondicaoDePagamento.Formatar(pedido.CondicaoPagamento, condicoesPagamentos.ValorMinimo)
        };

        if (pedido.CondicaoPagamento is null || pedido.CondicaoPagamentoID == 0)
            return null;

        return opcao;
    }
}
