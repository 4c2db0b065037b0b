/*
 * Builds display labels for policy discounts and holds the view models that describe a rule's
 * filters. The label word comes from PoliticasComerciaisServices.EhAcrescimo applied to the value.
 * The policy name is appended next, followed by a suffix when the rule moves the flex balance.
 * Filter view models come in three forms: an interval with optional bounds and a formatter, a tag
 * list, or a composite holding other filters.
 */
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;

namespace Core.PoliticasComerciais {
    public static class PoliticaPresenter {
        const string LabelDeDesconto = "Desconto";
        const string LabelDeAcrescimo = "Acréscimo";
        const string SufixoQuandoMovimentaSaldoFlex = "(Afeta Saldo Flex)";

        public static string ObterLabelPeloDescontoMaximo(DescontoDePoliticaViewModel viewModel) => ObterLabelPeloDescontoMaximo(viewModel.DescontoMaximo);
        public static string ObterLabelPeloDescontoMaximo(decimal descontoMaximo) => PoliticasComerciaisServices.EhAcrescimo(descontoMaximo) ? LabelDeAcrescimo : LabelDeDesconto;
        /// <summary>
        /// Uses the applied rule's DescontoMaximo to pick the label word.
        /// </summary>
        public static string ObterLabelDoDesconto(IRegraItemPedidoConsolidada descontoAplicado) => ObterLabelDoDesconto(descontoAplicado.NomeDaPolitica, descontoAplicado.DescontoMaximo, descontoAplicado.MovimentaSaldoFlex);
        /// <summary>
        /// For example, the name "Verão", a value that is not a surcharge and movimentaSaldoFlex
        /// true give "Desconto (%) - Verão (Afeta Saldo Flex)".
        /// </summary>
        public static string ObterLabelDoDesconto(string nomeDaPolitica, decimal descontoAplicado, bool movimentaSaldoFlex) {
            var descontoLabelFormatado = ObterLabelDoDesconto(nomeDaPolitica, descontoAplicado);
            if (movimentaSaldoFlex) {
                descontoLabelFormatado += $" {SufixoQuandoMovimentaSaldoFlex}";
            }

            return descontoLabelFormatado;
        }
        public static string ObterLabelDoDesconto(string nomeDaPolitica, decimal descontoAplicado) => $"{ObterLabelPeloDescontoMaximo(descontoAplicado)} (%) - {nomeDaPolitica}";
    }

    public class PoliticaRegraFiltroIntervaloViewModel : IPoliticaRegraFiltroViewModel {

        public PoliticaRegraFiltroIntervaloViewModel(
            string titulo,
            Formatador formatador,
            decimal? minimo = null,
            decimal? maximo = null,
            string sufixo = ""
        ) {
            Titulo = titulo;
            Minimo = minimo;
            Maximo = maximo;
            Sufixo = sufixo;
            _formatador = formatador;
        }

        public string Titulo { get; }
        public decimal? Minimo { get; }
        public decimal? Maximo { get; }
        public string Sufixo { get; }
        /// <summary>
        /// A null formatter yields an empty string instead of throwing. The formatter also receives
        /// null when a bound is unset.
        /// </summary>
        public string MinimoFormatado => _formatador?.Invoke(Minimo) ?? string.Empty;
        public string MaximoFormatado => _formatador?.Invoke(Maximo) ?? string.Empty;

        public string Prefixo => ObterPrefixo();
        private readonly Formatador _formatador;

        /// <summary>
        /// Picks the prefix from which bounds exist. Min 10 with max 20 gives "Entre" and only a
        /// min gives "No mínimo". Anything else, including no bound at all, gives "No máximo".
        /// </summary>
        private string ObterPrefixo() {
            if (Minimo.HasValue && Maximo.HasValue) {
                return TextoPrefixoQuandoOMinimoEMaximoFoiPreenchido;
            }

            if (Minimo.HasValue) {
                return TextoPrefixoQuandoSomenteOMinimoFoiPreenchido;
            }

            return TextoPrefixoQuandoSomenteOMaximoFoiPreenchido;

        }

        private const string TextoPrefixoQuandoOMinimoEMaximoFoiPreenchido = "Entre";
        private const string TextoPrefixoQuandoSomenteOMinimoFoiPreenchido = "No mínimo";
        private const string TextoPrefixoQuandoSomenteOMaximoFoiPreenchido = "No máximo";
        
        public delegate string Formatador(decimal? valor);
    }

    public class PoliticaRegraFiltroComposto : IPoliticaRegraFiltroViewModel {
        /// <summary>
        /// The title is fixed text, and Filtros holds the child filters, starting empty.
        /// </summary>
        public string Titulo => "Titulo";
        public List<IPoliticaRegraFiltroViewModel> Filtros = new List<IPoliticaRegraFiltroViewModel>();
    }

    public class PoliticaRegraFiltroTagsViewModel : IPoliticaRegraFiltroViewModel {
        public PoliticaRegraFiltroTagsViewModel(string titulo, IEnumerable<string> tags) { 
            // Tags keeps the given sequence reference, so a lazy sequence is enumerated again each
            // time it is read.
            Titulo = titulo;
            Tags = tags;
        }

        public string Titulo { get; }
        public IEnumerable<string> Tags { get; }
    }
}
