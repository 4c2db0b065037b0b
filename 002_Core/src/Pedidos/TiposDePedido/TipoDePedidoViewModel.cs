/*
 * Select-list view model for picking an order type, filled from the non-deleted types in the local
 * database, with an empty option that reads "Venda". Reading from an order and writing to it both
 * do nothing when the logged-in company's plan lacks the order-type permission, so TipoPedidoId
 * then stays as it was.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Administrativo;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.TiposDePedido
{
    public class TipoDePedidoViewModel : SelectViewModel
    {
        const string Nome = "Tipo de Pedido";
        const string TextoDaOpcaoVazia = "Venda";

        public TipoDePedidoViewModel(bool usuarioTemPermissaoDeEdicao) : base(Nome, true)
        {
            UsuarioTemPermissaoDeEdicao = usuarioTemPermissaoDeEdicao;
        }

        public bool UsuarioTemPermissaoDeEdicao { get; }

        public override SelectItemViewModel MakeOpcaoVazia()
        {
            var opcaoVazia = base.MakeOpcaoVazia();
            opcaoVazia.Texto = TextoDaOpcaoVazia;
            return opcaoVazia;
        }

        public static TipoDePedidoViewModel Make()
        {
            // The permission comes from the logged-in company's plan, so a session must exist
            // before this is called.
            var tipoDePedidoViewModel = new TipoDePedidoViewModel(
                new PermissaoEntity(Sessao.sessao.EmpresaLogada.Plano).TipoPedido
            );
            var tiposDePedido = new TipoPedidoGatewaySQLite().ObterTiposDePedido();
            tipoDePedidoViewModel.AdicionarItens(ConverterTiposDePedidoEmViewModels(tiposDePedido));

            return tipoDePedidoViewModel;
        }

        static IEnumerable<SelectItemViewModel> ConverterTiposDePedidoEmViewModels(IEnumerable<ITipoPedido> tiposDePedido)
        {
            // Each option gets the type's ID, its name and its position in the list as the third
            // argument.
            return tiposDePedido.Select((t, i) => new SelectItemViewModel(t.ID, t.Nome, i));
        }

        public void ObterDoPedido(Pedido pedido)
        {
            if (!UsuarioTemPermissaoDeEdicao)
            {
                return;
            }

            SelecionarItemOuDefault(pedido.TipoPedidoId);
        }

        public void AtribuirAoPedido(Pedido pedido)
        {
            if (!UsuarioTemPermissaoDeEdicao)
            {
                return;
            }

            var tipoPedidoSelecionado = Selecionado;
            // Choosing the empty option stores null, which ObterTipoPedidoUseCase turns back into
            // the default "Venda" type.
            if (tipoPedidoSelecionado.OpcaoVazia)
            {
                pedido.TipoPedidoId = null;

                return;
            }

            pedido.TipoPedidoId = tipoPedidoSelecionado.Id;
        }
    }
}
