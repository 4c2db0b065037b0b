/*
 * Builds the button labels, confirmation texts and status messages for duplicating, cancelling and
 * blocking an order. Each Pedido overload reads DescricaoPedidoOuOrcamento and passes it on, so
 * the wording depends only on that description. Some texts lower-case the description to fit it
 * mid-sentence, while others keep its casing because it starts the sentence.
 */
namespace Core.Pedidos
{
    public class PedidoPresenter
    {
        public string ObterTextoDoBotaoDuplicar(Pedido pedido)
        {
            // Delegates to the string overload so both entry points share one wording.
            return ObterTextoDoBotaoDuplicar(pedido.DescricaoPedidoOuOrcamento);
        }

        public string ObterTextoDoBotaoDuplicar(string descricaoPedidoOuOrcamento)
        {
            // ToLower uses the current culture. A null description throws here, unlike the
            // interpolation-only methods below.
            return $"Duplicar {descricaoPedidoOuOrcamento.ToLower()}";
        }

        public string ObterTextoDoBotaoCancelar(Pedido pedido)
        {
            return ObterTextoDoBotaoCancelar(pedido.DescricaoPedidoOuOrcamento);
        }

        public string ObterTextoDoBotaoCancelar(string descricaoPedidoOuOrcamento)
        {
            return $"Cancelar {descricaoPedidoOuOrcamento.ToLower()}";
        }

        public string ObterTituloDaConfirmacaoDaAcaoCancelar(Pedido pedido)
        {
            return ObterTituloDaConfirmacaoDaAcaoCancelar(pedido.DescricaoPedidoOuOrcamento);
        }

        public string ObterTituloDaConfirmacaoDaAcaoCancelar(string descricaoPedidoOuOrcamento)
        {
            // Produces the same text as the cancel button label, so changing one does not change
            // the other.
            return $"Cancelar {descricaoPedidoOuOrcamento.ToLower()}";
        }

        public string ObterDescricaoDaConfirmacaoDaAcaoCancelar(Pedido pedido)
        {
            return ObterDescricaoDaConfirmacaoDaAcaoCancelar(pedido.DescricaoPedidoOuOrcamento);
        }

        public string ObterDescricaoDaConfirmacaoDaAcaoCancelar(string descricaoPedidoOuOrcamento)
        {
            return $"Deseja mesmo cancelar o {descricaoPedidoOuOrcamento.ToLower()}?";
        }

        public string ObterMensagemDaConclusaoDaDuplicacao(Pedido pedido)
        {
            // Keeps the original casing because the description opens the sentence. A null
            // description is rendered as empty by the interpolation.
            return $"{pedido.DescricaoPedidoOuOrcamento} duplicado";
        }

        public string ObterMensagemDeBloqueio(Pedido pedido)
		{
            return ObterMensagemDeBloqueio(pedido.DescricaoPedidoOuOrcamento);
		}

        public string ObterMensagemDeBloqueio(string descricaoPedidoOuOrcamento)
        {
            // The description is not lower-cased here either, since it leads the message.
            return $"{descricaoPedidoOuOrcamento} bloqueado porque já está no sistema online";
        }

        public string ObterMensagemDoInicioDaDuplicacao(Pedido pedido)
        {
            // Shown before the duplication runs, while ObterMensagemDaConclusaoDaDuplicacao is the
            // matching message afterwards.
            return $"Aguarde, o {pedido.DescricaoPedidoOuOrcamento.ToLower()} está sendo duplicado";
        }
    }
}
