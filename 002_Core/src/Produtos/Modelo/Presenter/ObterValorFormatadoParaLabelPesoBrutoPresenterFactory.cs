/*
 * Creates the gross-weight label presenter. The flag passed in decides whether the "Subtotal peso:
 * " prefix is left out.
 */
namespace Core.Produtos.Modelo.Presenter
{
    public static class ObterValorFormatadoParaLabelPesoBrutoPresenterFactory
    {
        public static ObterValorFormatadoParaLabelPesoBrutoPresenter Make(bool temAcessoAoRecursoDeSaldoFlex)
        {
            return new ObterValorFormatadoParaLabelPesoBrutoPresenter(temAcessoAoRecursoDeSaldoFlex);
        }
    }
}
