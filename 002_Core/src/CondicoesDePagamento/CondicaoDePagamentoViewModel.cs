/*
 * Switches an order's payment condition between free text and a pre-registered list. Make loads
 * both child view models from the order, filling the list through the condition-listing use case,
 * and then DefinirTipo picks the mode. AtribuirAoPedido and ObterDoPedido forward to whichever
 * child Tipo names. The static helpers inspect or clear the condition fields directly on an order.
 */
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using System.Collections.Generic;

namespace Core.CondicoesDePagamento
{
    public class CondicaoDePagamentoViewModel : ICondicaoDePagamentoViewModel
    {
        public CondicaoDePagamentoTextoLivreViewModel TextoLiveViewModel { get; } = new CondicaoDePagamentoTextoLivreViewModel();
        public CondicaoDePagamentoPreCadastradaViewModel PreCadastradaViewModel { get; } = new CondicaoDePagamentoPreCadastradaViewModel();

        /// <summary>
        /// Maps each mode to its child so forwarding needs no branching; both enum values have an
        /// entry.
        /// </summary>
        private Dictionary<TipoDeConfiguracao, ICondicaoDePagamentoViewModel> _viewModelsDelegados;
        public TipoDeConfiguracao Tipo { get; private set; } = TipoDeConfiguracao.TextoLivre;

        public enum TipoDeConfiguracao
        {
            PreCadastrada,
            TextoLivre
        };

        public CondicaoDePagamentoViewModel()
        {
            _viewModelsDelegados = new Dictionary<TipoDeConfiguracao, ICondicaoDePagamentoViewModel>
            {
                {TipoDeConfiguracao.TextoLivre, TextoLiveViewModel },
                {TipoDeConfiguracao.PreCadastrada, PreCadastradaViewModel }
            };
        }

        public bool CondicaoPreenchidaManualmente
        {
            get
            {
                // Typed text counts as manual only while the list side does not report being
                // filled.
                return TextoLiveViewModel.Preenchido && !PreCadastradaViewModel.Preenchido;
            }
        }

        public bool ExisteCondicaoDePagamentoCadastrada
        {
            get
            {
                return PreCadastradaViewModel.ExistemOpcoesNaoVazias;
            }
        }

        public void AtribuirAoPedido(Pedido pedido)
        {
            _viewModelsDelegados[Tipo].AtribuirAoPedido(pedido);
        }
        
        public void ObterDoPedido(Pedido pedido)
        {
            _viewModelsDelegados[Tipo].ObterDoPedido(pedido);
        }

        public static CondicaoDePagamentoViewModel Make(Pedido pedido)
        {
            var viewModel = new CondicaoDePagamentoViewModel();
            CarregarSelectViewModel(pedido, viewModel.PreCadastradaViewModel);
            CarregarTextoLivreViewModel(pedido, viewModel.TextoLiveViewModel);
            // Must run after both loads, because DefinirTipo reads the free text and the list's
            // options that those loads produce.
            DefinirTipo(viewModel);
            return viewModel;
        }

        private static void CarregarSelectViewModel(Pedido pedido, CondicaoDePagamentoPreCadastradaViewModel viewModel)
        {
            var useCase = ObterCondicoesDePagamentoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.EmpresaLogada.Plano, viewModel);
            // The order's product total, supplier, client and condition ID are passed along, and
            // the use case was built with the list view model as its presenter. This fills the
            // items before ObterDoPedido selects one.
            useCase.Executar(pedido.TotalEmProdutos(), pedido.RepresentadaID, pedido.ClienteID, pedido.CondicaoPagamentoID);
            viewModel.ObterDoPedido(pedido);
        }

        private static void CarregarTextoLivreViewModel(Pedido pedido, CondicaoDePagamentoTextoLivreViewModel viewModel)
        {
            viewModel.ObterDoPedido(pedido);
        }

        private static void DefinirTipo(CondicaoDePagamentoViewModel viewModel)
        {
            // Typed text wins first, then the list when it has non-empty options, and free text
            // otherwise. For example, empty text with available options gives PreCadastrada, and
            // empty text with no options gives TextoLivre.
            if (viewModel.CondicaoPreenchidaManualmente)
            {
                viewModel.Tipo = TipoDeConfiguracao.TextoLivre;
            }
            else if (viewModel.ExisteCondicaoDePagamentoCadastrada)
            {
                viewModel.Tipo = TipoDeConfiguracao.PreCadastrada;
            }
            else
            {
                viewModel.Tipo = TipoDeConfiguracao.TextoLivre;
            }
        }

        /// <summary>
        /// Uses only the order's fields: text is present and the ID is not above 0. For example,
        /// text "30 dias" with ID 0 gives true, and the same text with ID 4 gives false.
        /// </summary>
        public static bool CondicaoPreenchidaManualmenteNoPedido(Pedido pedido)
        {
            if (CondicaoDePagamentoTextoLivreEstaVazio(pedido)) return false;
            if (CondicaoDePagamentoPreCadastradaEstaPreenchida(pedido)) return false;
            return true;
        }

        private static bool CondicaoDePagamentoTextoLivreEstaVazio(Pedido pedido)
        {
            return string.IsNullOrWhiteSpace(pedido.CondicaoPagamento);
        }

        private static bool CondicaoDePagamentoPreCadastradaEstaPreenchida(Pedido pedido)
        {
            return pedido.CondicaoPagamentoID > 0;
        }

        /// <summary>
        /// Clears only the name and the condition ID and leaves FormaPagamentoID unchanged, unlike
        /// the free-text AtribuirAoPedido.
        /// </summary>
        public static void LimparCondicaoDePagamento(Pedido pedido)
        {
            pedido.CondicaoPagamento = string.Empty;
            pedido.CondicaoPagamentoID = 0;
        }
    }
}
