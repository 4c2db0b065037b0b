/*
 * Supplies the salesperson options for an order's selector. Consultar asks a use case for the
 * collaborators available to the order's client and marks the one whose ID equals the order's
 * creator. The selected list is held by reference and can be replaced or cleared. AtualizarDados
 * refreshes the stored client and creator ids, so the next Consultar reflects a changed order. The
 * static ValorInicial builds one preselected option from the order's creator or, when CriadorID is
 * 0, from the logged-in collaborator.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores
{
    public class ConsultarOpcoesVendedores : IConsultarOpcoes
    {
        /// <summary>
        /// Stored by reference rather than copied, so clearing it in AtualizarDados also empties
        /// the list the caller passed in.
        /// </summary>
        private List<OptionModel> _itensSelecionados;
        /// <summary>
        /// Captured from the order at construction and again in AtualizarDados; Consultar reads
        /// both values instead of the order itself.
        /// </summary>
        private int _clienteId;
        private int _criadorId;

        public ConsultarOpcoesVendedores(List<OptionModel> itensSelecionados, Pedido pedido)
        {
            _itensSelecionados = itensSelecionados;
            _clienteId = pedido.ClienteID;
            _criadorId = pedido.CriadorID;
        }

        public List<OptionModel> Consultar()
        {
            ObterColaboradoresDisponiveisParaOPedidoUsecase obterColaboradoresDisponiveisParaOPedidoUsecase = ObterColaboradoresDisponiveisParaOPedidoUsecaseFactory.Make();

            // The third OptionModel argument is true only for the collaborator whose ID equals the
            // stored creator id. For example, with creator 5 and collaborators 3, 5 and 9, only
            // option 5 is marked.
            return obterColaboradoresDisponiveisParaOPedidoUsecase.Executar(_clienteId)
                .Select((x, i) =>
                        new OptionModel(
                                x.ID,
                                x.Nome,
                                x.ID == _criadorId,
                                true
                            )
                        )
                .ToList();
        }

        public List<OptionModel> BuscarSelecionados()
        {
            return _itensSelecionados;
        }

        public void AtualizarDados(Pedido pedido, bool ehParaLimpar = false)
        {
            // The list is cleared before the ids change, and the instance shared with the caller
            // is the one emptied.
            if (ehParaLimpar)
                _itensSelecionados.Clear();

            _clienteId = pedido.ClienteID;
            _criadorId = pedido.CriadorID;
        }

        public void AtualizarSelecionados(List<OptionModel> itensSelecionados)
        {
            _itensSelecionados = itensSelecionados;
        }

        public static OptionModel ValorInicial(Pedido pedido)
        {
            // The logged-in collaborator is looked up in every case, but its name is used only
            // when the order has no creator.
            Colaborador colaboradorLogado = BuscarColaborador(Sessao.sessao.ColaboradorId);

            return new OptionModel(
              BuscarColaboradorId(pedido),
              BuscarColaboradorNome(colaboradorLogado, pedido),
              true,
              false);
        }

        /// <summary>
        /// CriadorID 0 means the order has no creator. For example, an order with CriadorID 0 and
        /// session collaborator 7 yields 7, while an order with CriadorID 12 yields 12.
        /// </summary>
        private static int BuscarColaboradorId(Pedido pedido)
        {
            if (pedido.CriadorID != 0)
                return pedido.CriadorID;

            return Sessao.sessao.ColaboradorId;
        }

        /// <summary>
        /// Applies the same CriadorID 0 test as BuscarColaboradorId, so the returned name always
        /// belongs to the returned id.
        /// </summary>
        private static string BuscarColaboradorNome(Colaborador colaboradorLogado, Pedido pedido)
        {
            if (pedido.CriadorID != 0)
                return BuscarColaborador(pedido.CriadorID).Nome;

            return colaboradorLogado.Nome;
        }

        private static Colaborador BuscarColaborador(int id)
        {
            return ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(id);
        }
    }
}
