/*
 * Validates a Brazilian CPF typed with or without dots and dashes. It returns null when the CPF is
 * valid or blank, and an ErroValidacao otherwise. After stripping punctuation it requires exactly
 * 11 digits and rejects numbers whose digits are all equal. It then recomputes both check digits
 * from the first nine and compares them with the last two.
 */
namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoCPF : Interfaces.IValidacaoCampo
    {
        public ValidacaoCPF()
        {
        }

        public ErroValidacao Validar(string dados)
        {
            var numero = 0L;

            // Replace is called on dados directly, so null input throws instead of passing as
            // blank.
            var cpfTexto = dados.Replace(".", "").Replace("-", "").Trim();

            if (string.IsNullOrWhiteSpace(cpfTexto))
                return null;

            // Only 11-digit strings made entirely of digits pass; the dots and dashes were
            // stripped above, and TryParse accepts no sign or whitespace here.
            if (cpfTexto.Length != 11 || !long.TryParse(cpfTexto, System.Globalization.NumberStyles.None, null, out numero))
                return new ErroValidacao("Informe um CPF válido.");

            // Repeated-digit numbers such as 111.111.111-11 pass the check-digit arithmetic, so
            // they are rejected here first.
            if (new string(cpfTexto[0], cpfTexto.Length) == cpfTexto)
                return new ErroValidacao("Informe um CPF válido.");

            var multiplicador1 = new int[9] { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            var multiplicador2 = new int[10] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            string tempCpf;
            string digito;
            int soma;
            int resto;

            tempCpf = cpfTexto.Substring(0, 9);

            soma = 0;
            for (int i = 0; i < 9; i++)
                soma += int.Parse(tempCpf[i].ToString()) * multiplicador1[i];
            // With sum 295, 295 % 11 = 9, so the digit is 11 - 9 = 2. A remainder of 0 or 1 gives
            // digit 0.
            resto = soma % 11;

            if (resto < 2)
                resto = 0;
            else
                resto = 11 - resto;

            digito = resto.ToString();
            tempCpf += digito;

            soma = 0;

            for (int i = 0; i < 10; i++)
                soma += int.Parse(tempCpf[i].ToString()) * multiplicador2[i];

            resto = soma % 11;

            if (resto < 2)
                resto = 0;
            else
                resto = 11 - resto;
            // resto is always 0 to 9 here, so digito becomes the two-character check pair compared
            // with the end of cpfTexto.
            digito += resto;

            if (!cpfTexto.EndsWith(digito))
                return new ErroValidacao("Informe um CPF válido.");

            return null;
        }
    }
}
