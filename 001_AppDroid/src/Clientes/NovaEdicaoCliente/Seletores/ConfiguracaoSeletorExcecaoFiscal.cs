/*
 * Supplies fiscal-exception options for a picker and tracks which are selected. Each Consultar
 * call asks a newly made edit-client service for the exceptions and maps Id and Nome into an
 * OptionModel. An option is marked selected when ItensSelecionados contains a selected entry with
 * that Id.
 */
using System.Collections.Generic;
using System.Linq;
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Clientes.NovaEdicaoCliente;
using Core.Clientes.NovaEdicaoCliente.Models;

namespace App.Droid.Clientes.NovaEdicaoCliente.Seletores
{
    public class ConfiguracaoSeletorExcecaoFiscal : IConsultarOpcoes
    {
        public string ClasseDeDado { get; private set; }
        public List<OptionModel> ItensSelecionados { get; private set; }
        
        public ConfiguracaoSeletorExcecaoFiscal(List<OptionModel> itensSelecionados = null) 
        {
            ItensSelecionados = itensSelecionados ?? new List<OptionModel>();
        }
        
        public List<OptionModel> Consultar()
        {
            // Matching is by Id only. An entry in ItensSelecionados with IsSelected false leaves
            // the option unselected, and selected ids the service no longer returns do not appear
            // in the result.
            return EdicaoClienteServiceFactory.Make().ObterExcecoesFiscais().Select(e => new OptionModel(e.Id, e.Nome, ItensSelecionados.Any(it => it.Id == e.Id && it.IsSelected), true)).ToList();
        }

        public List<OptionModel> BuscarSelecionados()
        {
            return ItensSelecionados;
        }

        public void AtualizarDados<T>(T dados, bool ehParaLimpar = false)
        {
            if (ehParaLimpar)
            {
                ItensSelecionados.Clear();
            }
        }

        public void AtualizarSelecionados(List<OptionModel> itensSelecionados)
        {
            ItensSelecionados = itensSelecionados;
        }
    }
}
