/*
 * Supplies network options for a picker and keeps its selection. Consultar fetches the networks
 * from a newly made edit-client service on every call and maps each one to an OptionModel. An
 * option is selected when ItensSelecionados has a selected entry with the same Id.
 */
using System.Collections.Generic;
using System.Linq;
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Clientes.NovaEdicaoCliente;

namespace App.Droid.Clientes.NovaEdicaoCliente.Seletores
{
    public class ConfiguracaoSeletorRede : IConsultarOpcoes
    {
        public string ClasseDeDado { get; private set; }
        public List<OptionModel> ItensSelecionados { get; private set; }
        
        public ConfiguracaoSeletorRede(List<OptionModel> itensSelecionados = null) 
        {
            ItensSelecionados = itensSelecionados ?? new List<OptionModel>();
        }
        
        public List<OptionModel> Consultar()
        {
            return EdicaoClienteServiceFactory.Make().ObterRedes().Select(r => new OptionModel(r.Id, r.Nome, ItensSelecionados.Any(it => it.Id == r.Id && it.IsSelected), true)).ToList();
        }

        public List<OptionModel> BuscarSelecionados()
        {
            return ItensSelecionados;
        }

        public void AtualizarDados<T>(T dados, bool ehParaLimpar = false)
        {
            if (ehParaLimpar)
            {
                // Clears the existing list in place, so any reference previously returned by
                // BuscarSelecionados also becomes empty.
                ItensSelecionados.Clear();
            }
        }

        public void AtualizarSelecionados(List<OptionModel> itensSelecionados)
        {
            ItensSelecionados = itensSelecionados;
        }
    }
}
