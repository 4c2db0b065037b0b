/*
 * Generic screen texts shared across the app: error title and body pairs, connection-required
 * notices, loading and wait texts, dialer failure, empty list, file opening and required-field
 * markers.
 */
namespace Core.Strings
{
    public static partial class Mensagens
    {
        public static class Padrao
        {
            /// <summary>
            /// Title paired with ErroPadrao below, just as TituloErroFaltaDeConexao pairs with
            /// ErroFaltaDeConexao.
            /// </summary>
            public const string TituloErroPadrao = "Não foi possível exibir as informações";

            public const string ErroPadrao = "A busca pelas informações desta tela levou um tempo maior que o esperado ou algum erro ocorreu durante este processo. Por favor, tente acessar esta tela novamente mais tarde.";

            public const string TituloErroFaltaDeConexao = "Conexão necessária";

            public const string ErroFaltaDeConexao = "Esta informação fica disponível apenas quando o seu aparelho está conectado à Internet, pois desta forma é possível exibir uma informação precisa. Por favor, verifique sua conexão e tente novamente.";

            public const string FalhaDeConexao = "Para executar esta ação o aparelho precisa estar conectado à Internet. Por favor, verifique a sua conexão e tente novamente.";

            public const string TituloBuscandoInformacoes = "Buscando informações...";

            public const string AparelhoDeveEstarConectadoInternet = "O seu aparelho precisa estar conectado à Internet para exibí-las.";

            /// <summary>
            /// Built at compile time from two constants, "Buscando informações..." then a newline
            /// then the connection sentence, so editing either constant also changes this one.
            /// </summary>
            public const string BuscandoInformacoesUtilizandoInternet = TituloBuscandoInformacoes + "\n" + AparelhoDeveEstarConectadoInternet;

            public const string AguardeUmInstante = "Por favor, aguarde um instante";

            public const string TituloErroAoExecutarDiscador = "Ação não pode ser executada!";

            public const string ErroAoExecutarDiscador = "Nenhum aplicativo de discagem foi encontrado.";

            public const string TituloListaVazia = "Nenhum item para exibir";

            public const string TituloAbrindoArquivo = "Abrindo o arquivo";

            public const string PreenchimentoObrigatorio = "Preenchimento obrigatório";

            /// <summary>
            /// Starts with an asterisk to explain the marker placed on mandatory fields.
            /// </summary>
            public const string CamposPreenchimentoObrigatorio = "* Campos de preenchimento obrigatório";
        }
    }
}
