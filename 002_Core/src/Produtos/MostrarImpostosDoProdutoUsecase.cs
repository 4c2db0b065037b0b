/*
 * Builds the product's tax text from its ST and IPI and tells the presenter either to show that
 * text or to hide the tax area.
 */
using Core.CasasDecimais;

namespace Core.Produtos
{
    public class MostrarImpostosDoProdutoUsecase
    {
        private IMostrarImpostosDoProdutoPresenter presenter;

        public MostrarImpostosDoProdutoUsecase(IMostrarImpostosDoProdutoPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void Executar(IProduto produto)
        {
            Executar(produto.ST, produto.TipoIPI, produto.IPI, produto.Moeda);
        }

        public void Executar(decimal? produtoSt, string tipoIpi, decimal? produtoIpi, string moeda)
        {
            var st = CamposDoProduto.St.ApresentarComSimbolo(produtoSt);
            // Tipo "V" formats IPI as money in the product's currency; any other type, null
            // included, formats it as a rate with its symbol.
            var ipi = tipoIpi == "V"
                ? CamposDoProduto.ValorIpi.ApresentarComMoeda(produtoIpi, moeda)
                : CamposDoProduto.AliquotaIpi.ApresentarComSimbolo(produtoIpi);

            var impostos = string.Empty;
            // Null and zero count the same. For example, IPI 5 with ST null gives "(ipi IPI)", and
            // both nonzero gives "(ipi IPI e st ST)".
            if (produtoIpi.GetValueOrDefault() != 0 && produtoSt.GetValueOrDefault() != 0)
            {
                impostos = $"({ipi} IPI e {st} ST)";
            }
            else if (produtoIpi.GetValueOrDefault() != 0)
            {
                impostos = $"({ipi} IPI)";
            }
            else if (produtoSt.GetValueOrDefault() != 0)
            {
                impostos = $"({st} ST)";
            }

            // Only when both taxes are zero or null is the text empty, so the presenter hides the
            // taxes instead.
            if (string.IsNullOrEmpty(impostos))
            {
                presenter.EsconderImpostos();
                return;
            }

            presenter.MostrarImpostos(impostos);
        }
    }
}
