/*
 * Order item detail screen texts for stock state and the default table.
 */
namespace Core.Strings
{
    public static partial class Mensagens
    {
        public static class DetalhamentoPedido
        {
            public const string LabelActivity = "Detalhe Item Online";

            public const string SemEstoque = "Sem estoque";

            /// <summary>
            /// The trailing space lets the stock amount be appended directly.
            /// </summary>
            public const string Estoque = "Estoque: ";

            public const string TabelaPadrao = "Tabela Padrão";
        }
    }
}
