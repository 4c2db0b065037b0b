/*
 * Supplies the order list's records and handles the one-time first-order guide. The guide check
 * loads the session's collaborator, clears the guide flag and saves it before invoking the
 * callback. A set ClienteId switches the search from the filtered, limited order search to every
 * order of that client.
 */
using System;
using System.Collections.Generic;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;

namespace Core.Pedidos
{
    public class ListagemPedidosController : ListagemController<Pedido>
    {
        private readonly Action _cbGuiaIniciarPedido;

        public ListagemPedidosController(IDeviceContext context, Action cbGuiaIniciarPedido) : base(context)
        {
            _cbGuiaIniciarPedido = cbGuiaIniciarPedido;
        }

        public void VerificarGuiaInicial()
        {
            var colaboradorGateway = ColaboradorGatewaySQLiteFactory.Make();
            // A null collaborator is logged with this ID and the method ends without showing the
            // guide.
            var colaboradorID = Sessao.sessao.ColaboradorId;

            var colaborador = colaboradorGateway.BuscarPorId(colaboradorID);

            if (colaborador == null)
            {
                DevLogGateway.LogarErro(new Exception(
                    $"Colaborador nulo ao chamar método VerificarGuiaInicial de ListagemPedidosController; Colaborador: {Sessao.sessao.ColaboradorId}"));
                return;
            }

            if (ColaboradorJaConcluiuOGuiaInicial(colaborador))
            {
                return;
            }

            // Clearing and saving the flag before the callback makes the guide show only once per
            // collaborator, even if the callback fails.
            colaborador.GuiaAndroidIniciarPedido = false;
            colaborador.Salvar();
            _cbGuiaIniciarPedido();
        }

        private static bool ColaboradorJaConcluiuOGuiaInicial(Colaborador colaborador)
        {
            return !colaborador.GuiaAndroidIniciarPedido;
        }
        /// <summary>
        /// These three properties are read only in BuscarRegistros.
        /// </summary>
        public FiltroPedidos Filtro { get; set; }
        public int? ClienteId { get; set; }

        public int LimiteOnline { get; set; }

        public override IEnumerable<Pedido> BuscarRegistros(string pesquisa, TipoPesquisa opcaoPesquisa)
        {
            // With a client set, the search text and Filtro are ignored and there is no limit
            // (int.MaxValue).
            if (ClienteId != null)
            {
                var pedidosDoCliente = Pedido.BuscarPedidosDoCliente(ClienteId.Value, int.MaxValue);
                return pedidosDoCliente;
            }
            else
            {
                // LimiteOnline is passed through as is; its default is 0.
                return Pedido.Buscar(Filtro, pesquisa, LimiteOnline);
            }
        }

        public override bool PermiteAdicionar()
        {
            return true;
        }

        /// <summary>
        /// The list allows adding orders but not editing them.
        /// </summary>
        public override bool PermiteEditar()
        {
            return false;
        }
    }
}
