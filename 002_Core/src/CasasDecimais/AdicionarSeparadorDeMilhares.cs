/*
 * Formats the integer part of a numeric string with a dot between every group of three digits and
 * keeps a leading minus sign. Executar cuts off anything after the comma with
 * ObterValorSeparadoPorVirgula, strips existing dots and every minus sign, splits the digits into
 * three-digit groups from the right and joins them with dots. The decimal part is dropped, so
 * callers that need it must append it again themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.CasasDecimais
{
    public static class AdicionarSeparadorDeMilhares
    {
        const int TamanhoDoPedaco = 3;

        public static string Executar(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
            {
                return valor;
            }

            // The sign is read before any cleanup because RemoverSinalNegativo deletes every "-"
            // in the string.
            bool possuiSinalNegativo = valor.StartsWith("-");
            // Dots are removed after the decimals are cut off, so input that is already grouped,
            // such as "1.234", is grouped again instead of getting extra dots.
            var valorInteiro = RemoverSinalNegativo(RemoverPontos(ObterValorInteiro(valor)));

            if (valorInteiro.Length <= TamanhoDoPedaco)
            {
                return AdicionaSinalSeNecessario(valorInteiro, possuiSinalNegativo);
            }

            var milhares = SepararValorEmMilhares(valorInteiro);
            return AdicionaSinalSeNecessario(string.Join(".", milhares), possuiSinalNegativo);
        }

        static string AdicionaSinalSeNecessario(string valor, bool possuiSinalNegativo)
        {
            if (!possuiSinalNegativo)
            {
                return valor;
            }

            return $"-{valor}";
        }

        static string RemoverSinalNegativo(this string valor)
        {
            return valor.Replace("-", string.Empty);
        }

        static string ObterValorInteiro(string valor)
        {
            if (!valor.Contains(","))
            {
                return valor;
            }

            var (inteiro, _) = ObterValorSeparadoPorVirgula.Executar(valor);

            return inteiro;
        }

        static string RemoverPontos(this string valor)
        {
            return valor.Replace(".", "");
        }

        static IEnumerable<string> SepararValorEmMilhares(string valorInteiro)
        {
            // Number of groups minus one. For "1234567" the length is 7, so floor(6 / 3) = 2 and
            // there are three groups. For a length of 6, floor(5 / 3) = 1 gives two groups, so a
            // multiple of three never produces an empty leading group.
            var quantidadeDePedacos = (int)Math.Floor((decimal)(valorInteiro.Length - 1) / TamanhoDoPedaco);

            // Groups are numbered from 1 at the right end. They are reversed so that the most
            // significant group comes first when joined.
            return Enumerable
                .Range(1, quantidadeDePedacos + 1)
                .Select(numeroDoPedaco => ObterCasaMilharDoValor(valorInteiro, numeroDoPedaco))
                .Reverse();
        }

        static string ObterCasaMilharDoValor(string valor, int numeroDoPedaco)
        {
            // For "1234567", group 1 is Substring(4, 3) = "567" and group 2 is Substring(1, 3) =
            // "234". Group 3 gives 7 - 9 < 0, so it falls through to the remainder branch.
            if (valor.Length - (numeroDoPedaco * TamanhoDoPedaco) > 0)
            {
                return valor.Substring(valor.Length - (numeroDoPedaco * TamanhoDoPedaco), TamanhoDoPedaco);
            }

            // The leftmost group takes whatever digits remain, 1 to 3 of them. For group 3 of
            // "1234567" this is Substring(0, 7 - 6) = "1", so the result is "1.234.567".
            return valor.Substring(0, valor.Length - ((numeroDoPedaco - 1) * TamanhoDoPedaco));
        }
    }
}
