/*
 * Stores a selection and a ClasseDeDado string and delegates option lookup to
 * ConsultarOpcoesFactory, keeping the selection by reference without a null check.
 */
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using System.Collections.Generic;

namespace App.Droid.Clientes.NovaEdicaoCliente.Seletores
{
    public class SeletorConfiguracaoBase : IConsultarOpcoes
    {
        public string ClasseDeDado;
        public List<OptionModel> ItensSelecionados;

        public SeletorConfiguracaoBase(List<OptionModel> selecionados, string classeDeDado)
        {
            ItensSelecionados = selecionados;
            ClasseDeDado = classeDeDado;
        }

        public List<OptionModel> Consultar()
        {
            // Asks the factory anew on each call with the current selection; a null factory result
            // or null options both yield an empty list.
            return ConsultarOpcoesFactory.Make(ClasseDeDado, ItensSelecionados)?.Consultar() ?? new();
        }
        public void AtualizarSelecionados(List<OptionModel> options)
        {
            ItensSelecionados = options;
        }

        public List<OptionModel> BuscarSelecionados()
        {
            return ItensSelecionados;
        }
    }
}
