/*
 * Supplies the options for a state picker and keeps the picker's current selection. Consultar
 * builds one OptionModel per entry of Formatacao.EstadosParaSelecao. It marks an option selected
 * when ItensSelecionados holds a selected item with the same id, so the selection carries over
 * into each fresh query.
 */
using System.Collections.Generic;
using System.Linq;
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Infraestrutura.Utils;

namespace App.Droid.Clientes.NovaEdicaoCliente.Seletores
{
    public class ConfiguracaoSeletorEstado : IConsultarOpcoes
    {
        public string ClasseDeDado { get; private set; }
        public List<OptionModel> ItensSelecionados { get; private set; }
        
        public ConfiguracaoSeletorEstado(List<OptionModel> itensSelecionados = null) 
        {
            ItensSelecionados = itensSelecionados ?? new List<OptionModel>();
        }
        
        public List<OptionModel> Consultar()
        {
            // The option id comes from Formatacao.IndexEstado of the key, and the key is also
            // copied into Text. The lookup against ItensSelecionados must therefore compare that
            // same index, not the key itself.
            return Formatacao.EstadosParaSelecao.Select(estado => new OptionModel(Formatacao.IndexEstado(estado.Key), estado.Value, ItensSelecionados.Any(it => it.Id == Formatacao.IndexEstado(estado.Key) && it.IsSelected), true){Text = estado.Key}).ToList();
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
