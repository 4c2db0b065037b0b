/*
 * Builds the options for an order's carrier selector from the carriers that the SQLite gateway's
 * Buscar returns. The order's carrier id and name are copied at construction and by
 * AtualizarDados. An option is marked selected when its id appears in the list set through
 * AtualizarSelecionados, not by comparing it with the order's carrier.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Pedidos;
using Core.Transportadoras;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;

public class ConsultarOpcoesTransportadora : IConsultarOpcoes
{
    int? _transportadoraId;
    string _transportadoraNome;

    List<OptionModel> _itensSelecionados = new();

    public ConsultarOpcoesTransportadora(List<OptionModel> itensSelecionados, Pedido pedido)
    {
        _itensSelecionados = itensSelecionados;
        _transportadoraId = pedido.TransportadoraID;
        _transportadoraNome = pedido.TransportadoraNome;
    }

    public List<OptionModel> Consultar()
    {
        var gateway = TransportadoraGatewaySQLiteFactory.Make();

        var transportadoras = gateway.Buscar();
        var lista = transportadoras.Select((t, i) => new OptionModel(t.ID, t.Nome, _itensSelecionados.Any(it => it.Id == t.ID), true)).ToList();

        return lista;
    }

    public List<OptionModel> BuscarSelecionados() => _itensSelecionados;

    public void AtualizarDados(Pedido pedido, bool ehParaLimpar = false)
    {
        if (ehParaLimpar) _itensSelecionados.Clear();
        _transportadoraId = pedido.TransportadoraID;
        _transportadoraNome = pedido.TransportadoraNome;
    }

    public void AtualizarSelecionados(List<OptionModel> options) => _itensSelecionados = options;

    public static OptionModel ValorInicial(Pedido registro)
    {
        if (registro.TransportadoraID == 0)
            return null;

        // Uses the carrier name stored on the order without a lookup; an id of 0 means there is no
        // carrier and yields null.
        return new OptionModel(registro.TransportadoraID, registro.TransportadoraNome, true, false);
    }
}
