/*
 * Builds the user message for an order's or item's flex balance. It picks a template by the sign
 * of Saldo and fills it with the entity name and the formatted balance.
 */
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.UI
{
    public class DialogDetalhesSaldoFlexPedidoViewState
    {
        /// <summary>
        /// Templates take {0} as the entity name ("item" or "pedido") and {1} as the formatted
        /// balance.
        /// </summary>
        private const string MensagemQuandoSaldoPositivo = "Os descontos e acréscimos do vendedor aplicados neste {0} creditaram {1} de saldo flex.";
        private const string MensagemQuandoSaldoNegativo = "Os descontos e acréscimos do vendedor aplicados neste {0} debitaram {1} de saldo flex.";
        private const string MensagemQuandoSaldoZero = "Não existem descontos e acréscimos do vendedor aplicados neste {0} para débito ou crédito de saldo flex.";

        public decimal Saldo { get; set; }
        /// <summary>
        /// Recomputed on each read, so it always follows the current Saldo.
        /// </summary>
        public string SaldoFormatado => ObterSaldoFlexFormatadoUseCase.Executar(Saldo);
        public SaldoTipo Tipo { get; set; }

        public string ObterMensagemFormatada()
        {
            var nomeDaEntidade = ObterNomeDaEntidade();
            // E.g. Tipo Item with Saldo -12.5 uses the negative template with "item" and the
            // formatted 12.5 debit.
            return string.Format(ObterMensagemFormatavel(), nomeDaEntidade, SaldoFormatado);
        }

        private string ObterNomeDaEntidade()
        {
            // Any Tipo other than Item, including Pedido, reads as "pedido".
            var nomeDaEntidade = Tipo == SaldoTipo.Item
                ? "item"
                : "pedido";
            return nomeDaEntidade;
        }

        private string ObterMensagemFormatavel()
        {
            // Zero is the default; exactly 0 matches neither branch below and keeps the zero
            // template.
            var mensagemFormatada = MensagemQuandoSaldoZero;
            if (Saldo > 0)
            {
                mensagemFormatada = MensagemQuandoSaldoPositivo;
            }

            if (Saldo < 0)
            {
                mensagemFormatada = MensagemQuandoSaldoNegativo;
            }

            return mensagemFormatada;
        }

        public enum SaldoTipo
        {
            Pedido,
            Item
        }
    }
}
