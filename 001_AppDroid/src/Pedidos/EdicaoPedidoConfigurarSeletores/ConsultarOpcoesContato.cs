/*
 * Builds the options for an order's contact selector from the contacts of the order's client that
 * are not marked deleted. Client and contact data are copied from the order at construction and by
 * AtualizarDados. An option is marked selected when its id appears in the list set through
 * AtualizarSelecionados.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Clientes;
using Core.Contatos;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;
using Contato = Core.Contatos.Contato;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;

public class ConsultarOpcoesContato : IConsultarOpcoes
{
    int? _contatoId;
    string _contatoNome;
    Cliente _cliente;

    List<OptionModel> _itensSelecionados = new();

    public ConsultarOpcoesContato(List<OptionModel> itensSelecionados, Pedido pedido)
    {
        _itensSelecionados = itensSelecionados;
        _contatoId = pedido.ContatoID;
        _contatoNome = pedido.ContatoNome;
        _cliente = pedido.Cliente as Cliente;
    }

    public List<OptionModel> Consultar()
    {
        var lista = ObterContatosNaoExcluidos(_cliente)
            .Select((c, i) => new OptionModel(c.ID, c.Nome, _itensSelecionados.Any(it => it.Id == c.ID), true)).ToList();

        return lista;
    }

    static IEnumerable<Contato> ObterContatosNaoExcluidos(Cliente cliente) => cliente.Contatos.Where(c => c.Excluido == false);

    public List<OptionModel> BuscarSelecionados() => _itensSelecionados;

    public void AtualizarDados(Pedido pedido, bool ehParaLimpar = false)
    {
        // Clear empties the shared list object in place rather than replacing it.
        if (ehParaLimpar) _itensSelecionados.Clear();
        _contatoId = pedido.ContatoID;
        _contatoNome = pedido.ContatoNome;
        _cliente = pedido.Cliente as Cliente;
    }

    public void AtualizarSelecionados(List<OptionModel> options) => _itensSelecionados = options;

    public static OptionModel ValorInicial(Pedido registro)
    {
        if (registro.ContatoID == 0)
            return null;

        // No lookup is made here: the id and name stored on the order are used as they are, so the
        // option shows the name the order saved.
        return new OptionModel(registro.ContatoID, registro.ContatoNome, true, false);
    }
}
