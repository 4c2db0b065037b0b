/*
 * Holds an order, the current selection and an implementation type name. On each Consultar call it
 * builds the matching IConsultarOpcoes through ConsultarOpcoesFactory and returns that
 * implementation's options. A custom field added with AdicionarDadosDoCampoExtra is handed to the
 * implementation before it is queried.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Pedidos;
using Core.Pedidos.CamposCustom;
using System.Collections.Generic;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;

public class EdicaoPedidoConfigurarSeletores
{
    public string _classeDeDado;
    public Pedido _registro;
    public List<OptionModel> _itensSelecionados;
    public CampoCustom CampoCustom;

    public EdicaoPedidoConfigurarSeletores(Pedido registro, List<OptionModel> selecionados, string classeDeDado)
    {
        _registro = registro;
        _itensSelecionados = selecionados;
        _classeDeDado = classeDeDado;
    }

    public List<OptionModel> Consultar()
    {
        // A new implementation is built on every call from the current fields, so changes made
        // through AtualizarDados or AtualizarSelecionados take effect on the next query. A type
        // that cannot be resolved yields an empty list.
        var gateway = ConsultarOpcoesFactory.Make(_classeDeDado, _itensSelecionados, _registro);

        if (CampoCustom is not null && gateway != null)
            gateway.ConfigurarComportamentoDinamico(CampoCustom);

        var opcoes = gateway?.Consultar();
        opcoes ??= new List<OptionModel>();
        return opcoes;
    }

    public void AdicionarDadosDoCampoExtra(CampoCustom campoDinamico)
    {
        CampoCustom = campoDinamico;
    }

    public void AtualizarSelecionados(List<OptionModel> options) => _itensSelecionados = options;

    public List<OptionModel> BuscarSelecionados() => _itensSelecionados;
    public void AtualizarDados(Pedido pedido) => _registro = pedido;
}
