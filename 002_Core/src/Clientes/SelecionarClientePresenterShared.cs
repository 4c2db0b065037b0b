/*
 * Collects the permission failures found while changing an order's client. Each SemAcesso call
 * sets its own flag, and nothing shown resets the flags. ObterMensagemDeErro lists one line per
 * set flag in a fixed order: representada, price table, payment condition, then category.
 */
namespace Core.Clientes
{
    public class SelecionarClientePresenterShared : ISelecionarClientePresenter
    {
        private bool _erroRepresentada;
        private bool _erroTabela;
        private bool _erroCondicaoPagamento;
        private bool _erroCategoriaNaoPermitidaPedido;

        /// <summary>
        /// Placeholders {0} to {3} take the four error lines in order. Representada plus payment
        /// condition gives "...de:\n - Representada\n - Condição de Pagamento\nFale com o
        /// administrador do sistema.".
        /// </summary>
        private const string MensagemPadrao = "Não é possível alterar o cliente devido a falta de permissões de:{0}{1}{2}{3}\nFale com o administrador do sistema.";
        private const string MensagemErroRepresentada = "\n - Representada";
        private const string MensagemErroTabela = "\n - Tabela de preço";
        private const string MensagemErroCondicaoPagamento = "\n - Condição de Pagamento";
        private const string MensagemErroCategoriaNaoPermitida = "\n - Categoria";

        public void SemAcessoARepresentadaDoPedido()
        {
            _erroRepresentada = true;
        }

        public void SemAcessoATabelasDePrecosDoPedido()
        {
            _erroTabela = true;
        }

        /// <summary>
        /// True once any of the four flags has been set.
        /// </summary>
        public bool EncontrouErros()
        {
            return _erroRepresentada || _erroTabela || _erroCondicaoPagamento || _erroCategoriaNaoPermitidaPedido;
        }

        public string ObterMensagemDeErro()
        {
            return string.Format(MensagemPadrao,
                _erroRepresentada ? MensagemErroRepresentada : string.Empty,
                _erroTabela ? MensagemErroTabela : string.Empty,
                _erroCondicaoPagamento ? MensagemErroCondicaoPagamento : string.Empty,
                _erroCategoriaNaoPermitidaPedido ? MensagemErroCategoriaNaoPermitida : string.Empty);
        }

        public void SemAcessoACondicaoDePagamento()
        {
            _erroCondicaoPagamento = true;
        }

        public void SemAcessoCategoriaVendidaPedido()
        {
            _erroCategoriaNaoPermitidaPedido = true;
        }
    }
}
