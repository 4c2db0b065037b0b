/*
 * Value-type state for a success dialog. Copiar keeps each field whose argument is null.
 */
namespace Core.Infraestrutura.UI
{
    public struct SucessoDialogViewState
    {
        /// <summary>
        /// The Ok default applies only through this constructor. default(SucessoDialogViewState)
        /// has EhVisivel false and null texts, including TextoDoBotao.
        /// </summary>
        public SucessoDialogViewState(bool ehVisivel, string textoDoSucesso, string textoDoBotao = "Ok")
        {
            EhVisivel = ehVisivel;
            TextoDoSucesso = textoDoSucesso;
            TextoDoBotao = textoDoBotao;
        }

        public bool EhVisivel { get; }
        public string TextoDoBotao { get; }
        public string TextoDoSucesso { get; }

        public SucessoDialogViewState Copiar(bool? ehVisivel = null, string textoDoSucesso = null, string textoDoBotao = null)
        {
            return new SucessoDialogViewState(
                ehVisivel ?? EhVisivel,
                textoDoSucesso ?? TextoDoSucesso,
                textoDoBotao ?? TextoDoBotao);
        }
    }
}
