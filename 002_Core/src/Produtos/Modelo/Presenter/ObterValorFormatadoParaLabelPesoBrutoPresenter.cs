/*
 * Formats the gross-weight label text. Without access to the flex-balance feature the value is
 * prefixed with "Subtotal peso: "; with access it is not. Example: "12,5" becomes "Subtotal peso:
 * 12,5Kg" or "12,5Kg".
 */
namespace Core.Produtos.Modelo.Presenter
{
    public class ObterValorFormatadoParaLabelPesoBrutoPresenter
    {
        private readonly bool _temAcessoAoRecursoDeSaldoFlex;
        
        public ObterValorFormatadoParaLabelPesoBrutoPresenter(bool temAcessoAoRecursoDeSaldoFlex)
        {
            _temAcessoAoRecursoDeSaldoFlex = temAcessoAoRecursoDeSaldoFlex;
        }

        public string Executar(string pesoBrutoFormatado)
        {
            if (!_temAcessoAoRecursoDeSaldoFlex)
            {
                return "Subtotal peso: " + pesoBrutoFormatado + "Kg";
            }
            
            return pesoBrutoFormatado + "Kg";
        }
    }
}
