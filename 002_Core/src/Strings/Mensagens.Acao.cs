/*
 * Holds button and action captions as constants in the partial Mensagens class.
 */
namespace Core.Strings
{
    public static partial class Mensagens
    {
        public static class Acao
        {
            public const string Fechar = "Fechar";

            public const string TentarNovamente = "Tentar novamente";

            public const string CompletarDadosAutomaticamente = "Completar dados automaticamente";

            /// <summary>
            /// Written in upper case, unlike the other captions.
            /// </summary>
            public const string Ok = "OK";

            public const string VerMais = "Ver mais";
        }
    }
}
