/*
 * Supplies a fixed two-option list of TipoPessoa values, F and J, and holds the current selection
 * as OptionModel entries. Consultar builds both options afresh on each call. It passes true as the
 * third argument only when ItensSelecionados has an entry with that Id and IsSelected true, so a
 * selection stored by AtualizarSelecionados shows on the next call. ValorInicial returns a
 * standalone J option with third argument true and fourth false.
 */
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Clientes;
using Core.Infraestrutura.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Clientes.NovaEdicaoCliente.Seletores
{
    public class ConfiguracaoSeletorTipoPessoa : IConsultarOpcoes
    {
        public string ClasseDeDado { get; private set; }
        public List<OptionModel> ItensSelecionados { get; private set; }

        public ConfiguracaoSeletorTipoPessoa(
            List<OptionModel> itensSelecionados = null)
        {
            // Null becomes an empty list so Consultar's Any calls cannot fail; a given list is
            // kept by reference.
            ItensSelecionados = itensSelecionados ?? new();
        }

        public List<OptionModel> Consultar()
        {
            return new()
            {
                new OptionModel(TipoPessoa.F.BuscarIndice(), TipoPessoa.F.ToDescriptionString(), ItensSelecionados.Any(it => it.Id == TipoPessoa.F.BuscarIndice() && it.IsSelected), true)
                {
                    Text = TipoPessoa.F.ToString()
                },
                new OptionModel(TipoPessoa.J.BuscarIndice(), TipoPessoa.J.ToDescriptionString(), ItensSelecionados.Any(it => it.Id == TipoPessoa.J.BuscarIndice() && it.IsSelected), true)
                {
                    Text = TipoPessoa.J.ToString()
                },
            };
        }

        public List<OptionModel> BuscarSelecionados()
        {
            return ItensSelecionados;
        }

        public void AtualizarDados<T>(T dados, bool ehParaLimpar = false)
        {
            if (ehParaLimpar)
            {
                // Empties the held list in place, so other holders of that same list see it
                // emptied; without the flag nothing changes.
                ItensSelecionados.Clear();
                return;
            }
        }

        public void AtualizarSelecionados(List<OptionModel> itensSelecionados)
        {
            ItensSelecionados = itensSelecionados;
        }

        public static OptionModel ValorInicial()
        {
            return new OptionModel(TipoPessoa.J.BuscarIndice(), TipoPessoa.J.ToDescriptionString(), true, false)
            {
                Text = TipoPessoa.J.ToString()
            };
        }
    }
}
