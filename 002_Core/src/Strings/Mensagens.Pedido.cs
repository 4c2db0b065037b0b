/*
 * Order screen texts: blocked-stock warning, PDF viewing and generation, and the six-month list
 * notice.
 */
namespace Core.Strings
{
    public static partial class Mensagens
    {
        public static class Pedido
        {
            public const string TituloEstoqueBloqueado = "Há itens no pedido com estoque insuficiente";

            /// <summary>
            /// Holds a blank line made of two newline characters, which splits it into two
            /// paragraphs when shown.
            /// </summary>
            public const string EstoqueBloqueado = "Para enviar este pedido ao sistema online é necessário que as quantidades de todos os itens estejam disponíveis em estoque.\n\nOs produtos bloqueados estarão com o valor atual em estoque sendo exibido logo abaixo da quantidade.";

            public const string TituloVisualizarPdf = "Visualizar PDF";

            /// <summary>
            /// Warning for trying to view a PDF before a representada is selected.
            /// </summary>
            public const string AvisoSelecionarRepresentadaGerarPdf = "Para visualizar o PDF é preciso selecionar uma representada.";

            public const string TituloDialogGerandoPdf = "Gerando o arquivo PDF";

            public const string MensagemExibirUltimosSeisMeses = "No aplicativo são exibidos os pedidos dos últimos 6 meses. Acesse o Peltaro pelo computador para visualizar pedidos anteriores a este período.";
        }
    }
}
