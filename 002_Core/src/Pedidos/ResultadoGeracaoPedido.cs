/*
 * Holds the outcome of generating an order: status, message and validity, plus an optional custom
 * field paired with its validation error.
 */
using Core.Infraestrutura.Validacao;
using Core.Pedidos.CamposCustom;

namespace Core.Pedidos
{
    public class ResultadoGeracaoPedido
    {
        public ResultadoGeracaoPedido() {}

        public ResultadoGeracaoPedido(StatusGeracaoPedido status, string mensagem, bool valido)
        {
            Status = status;
            Mensagem = mensagem;
            Valido = valido;
        }
        public StatusGeracaoPedido Status { get; set; }
        public string Mensagem { get; set; }
        public bool Valido { get; set; }
        public (CampoCustom, ErroValidacao)? CampoCustomInvalido { get; set; }

        /// <summary>
        /// True exactly when the pair is assigned, through AtribuirCampoCustomInvalido or the
        /// setter; setting it to null makes it false again.
        /// </summary>
        public bool EhCampoCustomInvalido => CampoCustomInvalido.HasValue;

        public void AtribuirCampoCustomInvalido(CampoCustom campoCustom, ErroValidacao erroValidacao)
        {
            CampoCustomInvalido = (campoCustom, erroValidacao);
        }
    }
}
