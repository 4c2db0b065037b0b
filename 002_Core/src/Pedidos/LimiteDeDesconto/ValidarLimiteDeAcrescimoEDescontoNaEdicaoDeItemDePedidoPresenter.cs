/*
 * Holds a single error message for item editing. Each Apresentar call sets the text and raises a
 * flag, and ExibirMensagemErro reports that flag. ObterMensagemErro clears the flag while
 * returning the text, so a message is consumed once and later calls overwrite it.
 */
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoPresenter : IValidarLimiteDeAcrescimoEDescontoPresenter
    {
        private bool _exibirMensagem;
        private string _mensagem;

        public void ApresentarMensagemDeErroDeLimiteDeAcrescimo(decimal limite)
        {
            _exibirMensagem = true;
            _mensagem = "Acréscimo acima do limite máximo permitido, o limite atual é de " + Formatacao.NumeroDecimal(limite, 2) + "%.";
        }

        public void ApresentarMensagemDeErroDeLimiteDeDesconto(decimal limite)
        {
            _exibirMensagem = true;
            _mensagem = "Desconto acima do limite máximo permitido, o limite atual é de " + Formatacao.NumeroDecimal(limite, 2) + "%.";
        }
        
        public bool ExibirMensagemErro()
        {
            return _exibirMensagem;
        }

        public string ObterMensagemErro()
        {
            _exibirMensagem = false;
            return _mensagem;
        }
    }
}
