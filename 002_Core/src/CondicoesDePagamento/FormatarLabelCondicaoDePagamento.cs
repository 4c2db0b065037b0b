using Core.Infraestrutura.Utils;

namespace Core.CondicoesDePagamento
{
    public static class FormatarLabelCondicaoDePagamento
    {
        public static string Formatar(string nome, decimal? valorMinimo)
        {
            var valorMinimoString = string.Empty;

            if (valorMinimo.HasValue)
            {
                // Formats with the current culture's currency symbol, as in " (Val. mín.: R$
                // 50,00)" under pt-BR.
                valorMinimoString = $" (Val. mín.: {valorMinimo:C})";
            }

            return nome + valorMinimoString;
        }

        /// <summary>
        /// The condition's minimum value goes into the label only when exibirValorMinimo is true.
        /// </summary>
        public static string Formatar(ICondicaoPagamento condicao, bool exibirValorMinimo)
        {
            return Formatar(condicao.Nome, exibirValorMinimo ? condicao.ValorMinimo : null);
        }
    }
}
