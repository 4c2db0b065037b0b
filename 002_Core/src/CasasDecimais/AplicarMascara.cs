/*
 * Applies one edit to a masked decimal input and returns the new text. First it removes the
 * selected range, inserts the typed characters at the caret, strips old dots and every character
 * that is not a digit or a comma, and adds a leading zero before a bare comma. If the result does
 * not parse as a decimal, the previous text is returned unchanged. Otherwise the field's limits
 * from ObterConfiguracoesDoCampo cut extra integer and decimal digits, and the integer part is
 * regrouped with thousands separators.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Core.CasasDecimais
{
    public static class AplicarMascara
    {
        /// <summary>
        /// posicao is the caret index and tamanho is the length of the selection; 0 means nothing
        /// is selected. A null current value or null input is treated as empty text.
        /// </summary>
        public static string Executar(CamposEnum campo, string valorAtual, string caracteresInformados, int posicao, int tamanho = 0)
        {
            if (valorAtual == null)
            {
                valorAtual = string.Empty;
            }

            if (caracteresInformados == null)
            {
                caracteresInformados = string.Empty;
            }

            var valorFormatado = ObterValorFormatado(valorAtual, caracteresInformados, posicao, tamanho);

            // If the edit is rejected, the text stays as it was. decimal.TryParse uses the current
            // culture's number rules, so whether the comma counts as the decimal separator depends
            // on that culture.
            if (!EhUmValorValido(valorFormatado))
            {
                return valorAtual;
            }

            return ObterValorNovo(campo, valorFormatado);
        }

        static string ObterValorFormatado(string valorAtual, string caracteresInformados, int posicao, int tamanho)
        {
            var valor = RemoverCaracteresNoIntervaloSelecionado(valorAtual, posicao, tamanho);

            var caracteresInformadosFormatado = FormatarCaracteresInformados(caracteresInformados);

            // The steps must run in this order. For example, with "1.234", caret 5 and typed "5",
            // the insert gives "1.2345", removing dots gives "12345", and the filter changes
            // nothing. The zero is added last: ",5" becomes "0,5".
            return InserirZeroNoComecoSeOValorComecarComVirgula(RemoverCaracteresInvalidos(RemoverPontos(InserirCaracteresInformadosNoValor(valor, caracteresInformadosFormatado, posicao))));
        }

        static string FormatarCaracteresInformados(string caracteresInformados)
        {
            if (string.IsNullOrEmpty(caracteresInformados))
            {
                return caracteresInformados;
            }

            // A non-digit typed as the last character becomes a comma, so "5." or "5x" turns into
            // "5,". This lets any separator key start the decimal part. Non-digits earlier in the
            // input are removed later by RemoverCaracteresInvalidos.
            var ultimoCaractere = caracteresInformados.Last();

            if (caracteresInformados.Any() && !char.IsDigit(ultimoCaractere))
            {
                var caracteresSemCaractereInvalido = caracteresInformados.Substring(0, caracteresInformados.Length - 1);
                return $"{caracteresSemCaractereInvalido},";
            }

            return caracteresInformados;
        }

        static string ObterValorNovo(CamposEnum campo, string valorFormatado)
        {
            var configuracoes = ObterConfiguracoesDoCampo.Executar(campo);
            // The overall digit limit is applied first and the decimal-place limit second.
            var valor = IgnorarCasasDecimaisExtras(IgnorarCaracteresQueUltrapassamOLimiteDeDigitos(valorFormatado, configuracoes.MaximoDeDigitos, configuracoes.CasasDecimais), configuracoes.CasasDecimais);

            // This returns only the grouped integer part. The decimal part, including its comma,
            // is taken from the unformatted value below.
            var parteInteiraFormatada = AdicionarSeparadorDeMilhares.Executar(valor);
            var indiceDoSeparadorDeCasaDecimais = valor.IndexOf(',');

            if (NaoTemSeparadorDecimal(indiceDoSeparadorDeCasaDecimais))
            {
                return parteInteiraFormatada;
            }

            var parteDecimalProcessada = valor.Substring(indiceDoSeparadorDeCasaDecimais);
            return parteInteiraFormatada + parteDecimalProcessada;
        }

        static bool NaoTemSeparadorDecimal(int indiceDoSeparadorDecimal)
        {
            return indiceDoSeparadorDecimal == -1;
        }

        static string InserirCaracteresInformadosNoValor(this string valor, string caracteresInformados, int posicao)
        {
            // A negative caret means nothing is inserted.
            if (posicao < 0)
            {
                return valor;
            }

            return valor.Insert(posicao, caracteresInformados);
        }

        static string RemoverPontos(this string valor)
        {
            return valor.Replace(".", string.Empty);
        }

        static string RemoverCaracteresInvalidos(this string valor)
        {
            return Regex.Replace(valor, "[^0-9,]", "");
        }

        static string InserirZeroNoComecoSeOValorComecarComVirgula(this string valor)
        {
            if (valor.StartsWith(","))
            {
                return $"0{valor}";
            }
            return valor;
        }

        static string RemoverCaracteresNoIntervaloSelecionado(this string valor, int posicao, int tamanho)
        {
            // With no selection or a negative caret, nothing is removed.
            if (tamanho == 0 || posicao < 0)
            {
                return valor;
            }

            return valor.Remove(posicao, tamanho);
        }

        static bool EhUmValorValido(string valor)
        {
            // Empty text counts as valid, so the user can clear the field.
            if (string.IsNullOrEmpty(valor))
            {
                return true;
            }

            return decimal.TryParse(valor, out _);
        }

        /// <summary>
        /// Keeps at most maximoDeCasasDecimais decimals. For example, with a limit of 2, "1,2345"
        /// becomes "1,23".
        /// </summary>
        static string IgnorarCasasDecimaisExtras(this string valor, int maximoDeCasasDecimais)
        {
            var (valorInteiro, casasDecimais) = ObterValorSeparadoPorVirgula.Executar(valor);

            if (string.IsNullOrWhiteSpace(casasDecimais))
            {
                return valor;
            }

            if (casasDecimais.Length <= maximoDeCasasDecimais)
            {
                return valor;
            }

            return $"{valorInteiro},{casasDecimais.Substring(0, maximoDeCasasDecimais)}";
        }

        /// <summary>
        /// The integer limit is the total digit limit minus the decimal places. If there are no
        /// decimals, the integer part is simply cut to that many leading digits. Otherwise the
        /// comma is moved left.
        /// </summary>
        static string IgnorarCaracteresQueUltrapassamOLimiteDeDigitos(this string valor, int maximoDeDigitosGeral, int maximoDeCasasDecimais)
        {
            var (valorInteiro, casasDecimais) = ObterValorSeparadoPorVirgula.Executar(valor);

            var maximoDeDigitosInteiros = ObterMaximoDeDigitosInteiros(maximoDeDigitosGeral, maximoDeCasasDecimais);

            var quantidadeDeCaracteresASeremRemovidos = ObterQuantidadeDeCaracteresASeremRemovidos(valorInteiro, maximoDeDigitosInteiros);

            if (quantidadeDeCaracteresASeremRemovidos == 0)
            {
                return valor;
            }

            if (string.IsNullOrWhiteSpace(casasDecimais))
            {
                return valor.Substring(0, maximoDeDigitosInteiros);
            }

            return RemoverCaracteresExtrasEReposicionarVirgula(valor, quantidadeDeCaracteresASeremRemovidos);
        }

        static int ObterQuantidadeDeCaracteresASeremRemovidos(string parteInteira, int maximoDeDigitosInteiros)
        {
            // For example, a limit of 5 and an integer part "1234567" give -2, so 2 characters are
            // removed.
            var quantidadeRestante = maximoDeDigitosInteiros - parteInteira.Length;

            if (quantidadeRestante >= 0)
            {
                return 0;
            }

            return System.Math.Abs(quantidadeRestante);
        }

        static int ObterMaximoDeDigitosInteiros(int maximoDeDigitos, int maximoDeCasasDecimais)
        {
            return maximoDeDigitos - maximoDeCasasDecimais;
        }

        /// <summary>
        /// The comma shifts left and the same number of digits are dropped from the end. For
        /// "12345,6" with 1 to remove, the comma sits at index 5. Removing it gives "123456",
        /// Remove(7 - 1 - 1, 1) gives "12345", and Insert(4, ",") gives "1234,5".
        /// </summary>
        static string RemoverCaracteresExtrasEReposicionarVirgula(string valor, int quantidadeDeCaracteresASeremRemovidos)
        {
            var indiceDoSeparadorDeCasaDecimais = valor.IndexOf(',');

            return valor
                    .Remove(indiceDoSeparadorDeCasaDecimais, 1)
                    .Remove(valor.Length - quantidadeDeCaracteresASeremRemovidos - 1, quantidadeDeCaracteresASeremRemovidos)
                    .Insert(indiceDoSeparadorDeCasaDecimais - quantidadeDeCaracteresASeremRemovidos, ",");
        }
    }
}
