/*
 * Invoice screen texts: title, empty-list notice, period notice, PDF open error, link-copied
 * notice, labels and the view action.
 */
namespace Core.Strings
{
    public static partial class Mensagens
    {
        public static class NotaFiscal
        {
            public const string TituloNotaFiscal = "Notas Fiscais";

            public const string ListagemListaVazia = "No momento não há Notas Fiscais disponíveis no Peltaro para este cliente.";

            /// <summary>
            /// States a six-month window to the user; nothing in this class enforces it.
            /// </summary>
            public const string MensagemNotaFiscal = "No aplicativo são exibidas as Notas Fiscais emitidas nos últimos 6 meses. Acesse o Peltaro pelo computador para visualizar pedidos anteriores a este período.";

            public const string MensagemErroAoAbrirPDF = "Ocorreu um erro ao abrir o arquivo";

            public const string MensagemLinkCopiadoPDF = "Link da Nota Fiscal copiado";

            public const string LabelNotaFiscal = "Nota Fiscal";

            /// <summary>
            /// The leading asterisk and space are part of the label.
            /// </summary>
            public const string LabelPedidoNaoSincronizado = "* Não sincronizado";

            public const string VisualizarNotaFiscal = "Visualizar Nota Fiscal";
        }
    }
}
