/*
 * Supplies segment options for a picker and remembers which were chosen. Each Consultar call
 * queries the edit-client service for segments and rebuilds the options. Those whose Id matches a
 * selected entry in ItensSelecionados are marked as selected.
 */
using System.Collections.Generic;
using System.Linq;
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Clientes.NovaEdicaoCliente;

namespace App.Droid.Clientes.NovaEdicaoCliente.Seletores
{
    public class ConfiguracaoSeletorSegmento : IConsultarOpcoes
    {
        public string ClasseDeDado { get; private set; }
        public List<OptionModel> ItensSelecionados { get; private set; }
        
        public ConfiguracaoSeletorSegmento(List<OptionModel> itensSelecionados = null) 
        {
            ItensSelecionados = itensSelecionados ?? new List<OptionModel>();
        }
        
        public List<OptionModel> Consultar()
        {
            // Entries with IsSelected false count as unselected, so a matching Id alone does not
            // mark the option.
            return EdicaoClienteServiceFactory.Make().ObterSegmentos().Select(s => new OptionModel(s.Id, s.Nome, ItensSelecionados.Any(it => it.Id == s.Id && it.IsSelected), true)).ToList();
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
            // Replaces the reference, so the caller's list becomes the selection that later clears
            // will empty.
            ItensSelecionados = itensSelecionados;
        }
    }
}
