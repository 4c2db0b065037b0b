/*
 * Builds the options for an order's type selector: a fixed entry with id 0 and text "Venda",
 * followed by the types read from the SQLite gateway. An option is selected when its id is in the
 * list set through AtualizarSelecionados. The order's type id is copied at construction and by
 * AtualizarDados.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Pedidos;
using Core.Pedidos.TiposDePedido;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;

public class ConsultarOpcoesTipoPedido : IConsultarOpcoes
{
    int? _tipoPedidoId;
    const string TextoDaOpcaoVazia = "Venda";
    List<OptionModel> _itensSelecionados = new();

    public ConsultarOpcoesTipoPedido(List<OptionModel> itensSelecionados, IPedido pedido)
    {
        _itensSelecionados = itensSelecionados;
        _tipoPedidoId = pedido.TipoPedidoId;
    }

    public List<OptionModel> Consultar()
    {
        var tiposPedidos = new TipoPedidoGatewaySQLite().ObterTiposDePedido();
        // The id 0 entry stands for an order with no type, which matches the null-or-0 case in
        // ValorInicial. It always comes first, ahead of every stored type.
        var lista = new List<OptionModel>
        {
            new(0, TextoDaOpcaoVazia, _itensSelecionados.Any(c => c.Id == 0), true)
        };

        lista.AddRange(tiposPedidos.Select(it => new OptionModel(it.ID, it.Nome, _itensSelecionados.Any(c => c.Id == it.ID), true)));

        return lista;
    }

    public List<OptionModel> BuscarSelecionados() => _itensSelecionados;

    public void AtualizarDados(Pedido pedido, bool ehParaLimpar = false)
    {
        if (ehParaLimpar) _itensSelecionados.Clear();
        _tipoPedidoId = pedido.TipoPedidoId;
    }

    public void AtualizarSelecionados(List<OptionModel> options) => _itensSelecionados = options;

    /// <summary>
    /// The order's current type as the selector's starting option: with no type (null or 0) it is
    /// the default "Venda" entry, otherwise the stored type, even one deleted since.
    /// </summary>
    public static OptionModel ValorInicial(Pedido pedido)
    {
        if (pedido.TipoPedidoId.GetValueOrDefault() == 0)
            return new OptionModel(0, TextoDaOpcaoVazia, true, false);

        var tipoPedido = new TipoPedidoGatewaySQLite().Obter(pedido.TipoPedidoId.Value);
        // When the gateway finds no type with that id, no starting option is returned.
        if (tipoPedido is null)
            return null;

        return new OptionModel(tipoPedido.ID, tipoPedido.Nome, true, false);
    }
}
