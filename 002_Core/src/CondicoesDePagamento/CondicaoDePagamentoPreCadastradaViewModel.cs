/*
 * Select-list view model for picking a pre-registered payment condition. The condition-listing use
 * case receives it as presenter: the first presentation of a condition adds a list item, and later
 * ones only update that item's enabled flag. ObterDoPedido selects the order's condition.
 * AtribuirAoPedido writes the selection back, looking the name up through a gateway built for the
 * logged-in company.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;

namespace Core.CondicoesDePagamento
{
    public class CondicaoDePagamentoPreCadastradaViewModel : SelectViewModel, ICondicaoDePagamentoViewModel, IObterCondicoesDePagamentoPresenter
    {
        private ICondicaoPagamentoGateway _condicaoPagamentoGateway;

        public CondicaoDePagamentoPreCadastradaViewModel()
            : base("Condição de Pagamento", true)
        {
            // Reads Sessao at construction, so a logged-in company must exist before this view
            // model is created.
            _condicaoPagamentoGateway = CondicaoPagamentoSQLiteGatewayFactory.Make(Sessao.sessao.EmpresaLogada.ID);
        }

        public void AtribuirAoPedido(Pedido pedido)
        {
            if (Selecionado.OpcaoVazia)
            {
                pedido.CondicaoPagamentoID = 0;
                pedido.CondicaoPagamento = string.Empty;
            }
            else
            {
                pedido.CondicaoPagamentoID = Selecionado.Id;
                // The name is read from the database, not from the list label, because the label
                // may carry the minimum-value suffix added by FormatarLabelCondicaoDePagamento.
                pedido.CondicaoPagamento = ObterNomeDaCondicaoDePagamentoPorId(Selecionado.Id);
            }
        }

        private string ObterNomeDaCondicaoDePagamentoPorId(int id)
        {
            try
            {
                var condicao = _condicaoPagamentoGateway.BuscarCondicaoDePagamentoPorID(id);
                return condicao.Nome;
            }
            catch (System.Exception e)
            {
                DevLogGateway.LogarErro(e);
            }
            // On any failure, such as an unknown ID raising CondicaoPagamentoInexistenteException,
            // the error is logged and the order keeps the ID with an empty name.
            return string.Empty;
        }

        public void ObterDoPedido(Pedido pedido)
        {
            SelecionarItemOuDefault(ObterIdDoItemQueDeveSerSelecionado(pedido));
        }

        private static int ObterIdDoItemQueDeveSerSelecionado(Pedido pedido)
        {
            if (ExisteCondicaoDePagamentoNoPedido(pedido))
                return pedido.CondicaoPagamentoID;
            // Zero and negative IDs both become 0 before selection.
            return 0;
        }

        private static bool ExisteCondicaoDePagamentoNoPedido(Pedido pedido)
        {
            return pedido.CondicaoPagamentoID > 0;
        }

        private SelectItemViewModel ConverterCondicaoParaViewModel(ICondicaoPagamento condicao, int ordem)
        {
            return new SelectItemViewModel(condicao.ID, ObterTextoASerApresentado(condicao), ordem, false);
        }

        private static string ObterTextoASerApresentado(ICondicaoPagamento condicao)
        {
            return FormatarLabelCondicaoDePagamento.Formatar(condicao, true);
        }

        public void ApresentarCondicaoPagamento(ICondicaoPagamento condicaoPagamento, bool valorMinimoValido, int ordem)
        {
            var condicaoViewModel = ObterPorIdOuDefault(condicaoPagamento.ID);
            if (condicaoViewModel == null)
            {
                condicaoViewModel = ConverterCondicaoParaViewModel(condicaoPagamento, ordem);
                AdicionarItem(condicaoViewModel);
            }
            // Set on every call, including for an item that already exists, so a repeated
            // presentation refreshes whether the condition meets its minimum value. This method
            // only adds items and never removes them.
            condicaoViewModel.Habilitado = valorMinimoValido;
        }
    }
}
