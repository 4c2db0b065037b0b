/*
 * Represents the states a screen can be in as nested subclasses of UiState: loading, success with
 * or without data, and error with or without data. Most subclasses have private constructors and
 * are built through static factories that return the base type, so consumers tell states apart by
 * type checks. The preset error and empty-list states carry an icon drawable, a title and a
 * message for display.
 */
using AndroidX.Annotations;

namespace App.Droid.Utils.UI;

public class UiState
{
    public sealed class Carregando : UiState
    {
        public static UiState Criar()
        {
            return new Carregando();
        }
    }

    public sealed class Sucesso : UiState
    {
        private Sucesso()
        {
        }

        private Sucesso
        (
            IdentificadoresUIStateTipo tipo,
            [DrawableRes] int icone,
            string titulo,
            string mensagem
        )
        {
            Icone = icone;
            Titulo = titulo;
            Mensagem = mensagem;
            Tipo = tipo;
        }

        [DrawableRes]
        public int Icone { get; private set; }

        public string Titulo { get; private set; }

        public string Mensagem { get; private set; }

        /// <summary>
        /// Unlike the other properties, Tipo has a public setter, so it can change after creation.
        /// </summary>
        public IdentificadoresUIStateTipo Tipo { get; set; }

        /// <summary>
        /// Leaves Icone at 0, Titulo and Mensagem null, and Tipo at
        /// default(IdentificadoresUIStateTipo). Only CriarListaVazia fills them.
        /// </summary>
        public static UiState Criar()
        {
            return new Sucesso();
        }

        /// <summary>
        /// Every argument has a default, so CriarListaVazia() gives the search icon with the
        /// generic empty-list title and message, tagged ListaVazia.
        /// </summary>
        public static UiState CriarListaVazia
        (
            [DrawableRes] int icone = Resource.Drawable.ic_search,
            string titulo = "Nenhum item para exibir",
            string mensagem = "A busca pelas informações desta tela levou um tempo maior que o esperado ou algum erro ocorreu durante este processo. Por favor, tente acessar esta tela novamente mais tarde."
        )
        {
            return new Sucesso(IdentificadoresUIStateTipo.ListaVazia, icone, titulo, mensagem);
        }
    }

    public sealed class SucessoComDados<T> : UiState where T : class
    {
        /// <summary>
        /// Dados is stored as given, with no null check.
        /// </summary>
        private SucessoComDados(T dados)
        {
            Dados = dados;
        }

        public T Dados { get; private set; }

        public static UiState Criar(T dados)
        {
            return new SucessoComDados<T>(dados);
        }
    }

    public sealed class Erro : UiState
    {
        private Erro(
            IdentificadoresUIStateTipo identificador,
            [DrawableRes] int icone,
            string titulo,
            string mensagem
        )
        {
            Identificador = identificador;
            Icone = icone;
            Titulo = titulo;
            Mensagem = mensagem;
        }

        /// <summary>
        /// Identificador tells the generic and connection errors apart without comparing texts.
        /// </summary>
        public IdentificadoresUIStateTipo Identificador { get; private set; }

        [DrawableRes]
        public int Icone { get; private set; }

        public string Titulo { get; private set; }

        public string Mensagem { get; private set; }

        /// <summary>
        /// Each factory pairs a fixed identifier, icon and Portuguese texts. The generic error
        /// reuses the search icon.
        /// </summary>
        public static UiState CriarErroGenerico()
        {
            return new Erro(
                IdentificadoresUIStateTipo.ErroGenerico,
                Resource.Drawable.ic_search,
                "Não foi possível exibir as informações",
                "A busca pelas informações desta tela levou um tempo maior que o esperado ou algum erro ocorreu durante este processo. Por favor, tente acessar esta tela novamente mais tarde."
            );
        }

        public static UiState CriarErroDeConexao()
        {
            return new Erro(
                IdentificadoresUIStateTipo.ErroDeConexao,
                Resource.Drawable.ic_signal_wifi_bad,
                "Conexão necessária",
                "Esta informação fica disponível apenas quando o seu aparelho está conectado à Internet, pois desta forma é possível exibir uma informação precisa. Por favor, verifique sua conexão e tente novamente."
            );
        }
    }

    public sealed class ErroComDados<T> : UiState where T : class
    {
        private ErroComDados(T dados)
        {
            Dados = dados;
        }

        public T Dados { get; private set; }

        public static UiState Criar(T dados)
        {
            return new ErroComDados<T>(dados);
        }
    }
}
