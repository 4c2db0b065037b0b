/*
 * Groups pt-BR oriented text helpers: time, date and weekday formatting with fallbacks for values
 * stored as raw numbers, CPF/CNPJ and CEP masks, address text for display and maps, state code and
 * name lookups, and decimal and money formatting for input fields. The decimal helpers share one
 * rule: ParseNumeroDecimal keeps only digits and treats the last casas of them as the fraction.
 * NumeroDecimal(string), the per-keystroke FormatarCaractereDigitadoParaNumeroDecimal and
 * GerarValorComMascarasDecimais therefore all rebuild a value from its digit string. Parsing and
 * number output follow the current thread culture, except DataComDiaSemana, which fixes pt-BR.
 * Formatar holds a digit filter, PDF file naming and relative date words.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Core.Clientes;
using Xamarin.Essentials;

namespace Core.Infraestrutura.Utils
{


    public class Formatacao
    {
        /// <summary>
        /// Sigla-to-name pairs for the 26 states and the federal district, ordered by name. The
        /// estados property prepends a blank entry, so positions there are one higher than here (AC
        /// is 1, SP is 25).
        /// </summary>
        public static readonly List<KeyValuePair<string, string>> EstadosParaSelecao = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("AC", "Acre"),
                new KeyValuePair<string, string>("AL", "Alagoas"),
                new KeyValuePair<string, string>("AP", "Amapá"),
                new KeyValuePair<string, string>("AM", "Amazonas"),
                new KeyValuePair<string, string>("BA", "Bahia"),
                new KeyValuePair<string, string>("CE", "Ceará"),
                new KeyValuePair<string, string>("DF", "Distrito Federal"),
                new KeyValuePair<string, string>("ES", "Espírito Santo"),
                new KeyValuePair<string, string>("GO", "Goiás"),
                new KeyValuePair<string, string>("MA", "Maranhão"),
                new KeyValuePair<string, string>("MT", "Mato Grosso"),
                new KeyValuePair<string, string>("MS", "Mato Grosso do Sul"),
                new KeyValuePair<string, string>("MG", "Minas Gerais"),
                new KeyValuePair<string, string>("PA", "Pará"),
                new KeyValuePair<string, string>("PB", "Paraíba"),
                new KeyValuePair<string, string>("PR", "Paraná"),
                new KeyValuePair<string, string>("PE", "Pernambuco"),
                new KeyValuePair<string, string>("PI", "Piauí"),
                new KeyValuePair<string, string>("RJ", "Rio de Janeiro"),
                new KeyValuePair<string, string>("RN", "Rio Grande do Norte"),
                new KeyValuePair<string, string>("RS", "Rio Grande do Sul"),
                new KeyValuePair<string, string>("RO", "Rondônia"),
                new KeyValuePair<string, string>("RR", "Roraima"),
                new KeyValuePair<string, string>("SC", "Santa Catarina"),
                new KeyValuePair<string, string>("SP", "São Paulo"),
                new KeyValuePair<string, string>("SE", "Sergipe"),
                new KeyValuePair<string, string>("TO", "Tocantins")
            };

        // Formatação de Hora

        public static string Hora(int horas, int minutos)
        {
            // Minutes over 59 carry into hours, e.g. Hora(1, 90) gives "02:30".
            return Hora(new TimeSpan(horas, minutos, 0));
        }

        public static string Hora(TimeSpan horario)
        {

            // hh is the hour component only, so whole days are dropped: a 25-hour span prints
            // "01:00".
            return horario.ToString(@"hh\:mm", Thread.CurrentThread.CurrentCulture);
        }

        // Formatação de Data

        public static string DataSimples(DateTime date)
        {
            // The slash in a custom format stands for the current culture's date separator, so the
            // output only has slashes where that separator is a slash.
            return date.ToString("dd/MM/yyyy");
        }

        public static string DiaDaSemana(DateTime date)
        {
            // Portuguese names regardless of culture; the empty string is reached only for a value
            // outside the seven DayOfWeek members.
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return "Segunda";
                case DayOfWeek.Tuesday:
                    return "Terça";
                case DayOfWeek.Wednesday:
                    return "Quarta";
                case DayOfWeek.Thursday:
                    return "Quinta";
                case DayOfWeek.Friday:
                    return "Sexta";
                case DayOfWeek.Saturday:
                    return "Sábado";
                case DayOfWeek.Sunday:
                    return "Domingo";
            }
            return "";
        }

        public static string DataComDiaSemana(DateTime date)
        {
            // The weekday from DiaDaSemana is followed by ", dd de MMMM de yyyy" with pt-BR month
            // names. The backslash keeps the d of "de" literal instead of reading it as a day
            // specifier.
            return DiaDaSemana(date) + date.ToString(", dd \\de MMMM \\de yyyy", new CultureInfo("pt-BR"));
        }

        public static DateTime ParseDataSimples(string data)
        {
            try
            {
                // ParseExact needs the exact pattern, with the culture's date separator in place
                // of each slash.
                return DateTime.ParseExact(data, "dd/MM/yyyy", Thread.CurrentThread.CurrentCulture);
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
                // Fallback for values stored as DateTime.ToBinary numbers. If the text is not a
                // long either, long.Parse throws and the exception leaves this method after the
                // first failure was logged.
                return DateTime.FromBinary(long.Parse(data)); // tratamento caso esteja armazenado apenas um numero
            }
        }

        public static DateTime ParseDataSimples(string data, DateTime dataPadrao)
        {
            try
            {
                // A failure of both attempts lands here, so a bad value is logged twice, first by
                // the inner method and then with the data text, and dataPadrao is returned.
                return ParseDataSimples(data);
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e, new Dictionary<string, string> { {"data", data} });
                return dataPadrao;
            }
        }

        // Formatação de Hora

        public static TimeSpan ParseHoraSimples(string hora)
        {
            try
            {
                // Expects the hh:mm pattern, e.g. "08:30".
                return TimeSpan.ParseExact(hora, @"hh\:mm", Thread.CurrentThread.CurrentCulture);
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
                // The fallback reads the text as a tick count: "600000000" is 60 seconds,
                // 00:01:00. Non-numeric text makes long.Parse throw out of this method.
                return TimeSpan.FromTicks(long.Parse(hora)); // tratamento caso esteja armazenado apenas um numero
            }
        }

        // Formatação de CPF e CNPJ

        public static string CpfCnpj(string cpf_cnpj)
        {
            // Null or blank input gives an empty string.
            if (string.IsNullOrWhiteSpace(cpf_cnpj))
                return string.Empty;

            cpf_cnpj = cpf_cnpj.Trim();
            // Length counts every character, so input must be digits only. With 11 characters the
            // CPF mask applies ("12345678901" gives "123.456.789-01"), and with 14 the CNPJ mask
            // ("12345678000199" gives "12.345.678/0001-99"). Any other length comes back trimmed
            // but unmasked.
            switch (cpf_cnpj.Length)
            {
                case 11:
                    return cpf_cnpj.Substring(0, 3) + "." + cpf_cnpj.Substring(3, 3) + "." +
                           cpf_cnpj.Substring(6, 3) + "-" + cpf_cnpj.Substring(9, 2);
                case 14:
                    return cpf_cnpj.Substring(0, 2) + "." + cpf_cnpj.Substring(2, 3) + "." + cpf_cnpj.Substring(5, 3) +
                           "/" + cpf_cnpj.Substring(8, 4) + "-" + cpf_cnpj.Substring(12, 2);
            }

            return cpf_cnpj;
        }

        // Formatação de CEP

        public static string Cep(string cep)
        {
            // cep must not be null. Eight characters split as 5+3, e.g. "12345678" gives
            // "12345-678"; other lengths, an already masked value among them, come back trimmed as
            // given.
            cep = cep.Trim();
            if (cep.Length != 8)
                return cep;
            return cep.Substring(0, 5) + "-" + cep.Substring(5);
        }

        public static string EnderecoParaMapa(string rua, string numero, string bairro, string cidade,
           string estado, string cep)
        {
            // Each non-blank part is trimmed and followed by ", ", and "Brasil" always closes the
            // text. For example, rua "Rua A", numero "10" and cidade "X", with the rest blank,
            // give "Rua A, 10, X, Brasil".
            StringBuilder enderecoFormatadoParaMapa = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(rua))
                enderecoFormatadoParaMapa.Append(rua.Trim() + ", ");
            if (!string.IsNullOrWhiteSpace(numero))
                enderecoFormatadoParaMapa.Append(numero.Trim() + ", ");
            if (!string.IsNullOrWhiteSpace(bairro))
                enderecoFormatadoParaMapa.Append(bairro.Trim() + ", ");
            if (!string.IsNullOrWhiteSpace(cidade))
                enderecoFormatadoParaMapa.Append(cidade.Trim() + ", ");
            if (!string.IsNullOrWhiteSpace(estado))
                enderecoFormatadoParaMapa.Append(estado.Trim() + ", ");
            if (!string.IsNullOrWhiteSpace(cep))
                enderecoFormatadoParaMapa.Append(cep.Trim() + ", ");
            enderecoFormatadoParaMapa.Append("Brasil");
            return enderecoFormatadoParaMapa.ToString().Trim();
        }

        public static string Endereco(Cliente cliente)
        {
            // The Cliente fields are passed in the order of the overload below, where complemento
            // comes before cep.
            return Endereco(cliente.Rua, cliente.Numero, cliente.Bairro, cliente.Complemento,
                cliente.CEP, cliente.Cidade, cliente.Estado);
        }
        // Formatação de Endereco

        public static string Endereco(string rua, string numero, string bairro, string complemento,
           string cep, string cidade, string estado)
        {
            // Builds up to four lines: street and number, complement, neighbourhood/city/state,
            // and the masked CEP. With every part filled the result is "Rua A, 10\nApto 2\nCentro,
            // X, SP\n12345-678".
            StringBuilder enderecoFormatado = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(rua))
                enderecoFormatado.Append(rua.Trim());
            // The number is only added after a street, and it is not trimmed.
            if (!string.IsNullOrWhiteSpace(numero) && !string.IsNullOrWhiteSpace(enderecoFormatado.ToString()))
                enderecoFormatado.Append(", " + numero);
            if (!string.IsNullOrWhiteSpace(complemento))
            {
                // A complement with nothing before it starts with a space, which the final Trim
                // removes.
                if (!string.IsNullOrWhiteSpace(enderecoFormatado.ToString()))
                    enderecoFormatado.Append("\n");
                else
                    enderecoFormatado.Append(" ");
                enderecoFormatado.Append(complemento.Trim());
            }

            if (!string.IsNullOrWhiteSpace(bairro) || !string.IsNullOrWhiteSpace(cidade) || !string.IsNullOrWhiteSpace(estado))
            {
                if (!string.IsNullOrWhiteSpace(enderecoFormatado.ToString()))
                    enderecoFormatado.Append("\n");
                if (!string.IsNullOrWhiteSpace(bairro))
                    enderecoFormatado.Append(bairro.Trim());
                // Commas go only between parts that are present, e.g. a blank bairro with cidade
                // "X" and estado "SP" gives "X, SP"; estado is appended untrimmed.
                if (!string.IsNullOrWhiteSpace(cidade))
                {
                    if (!string.IsNullOrWhiteSpace(bairro))
                    {
                        enderecoFormatado.Append(", " + cidade.Trim());
                    }
                    else
                    {
                        enderecoFormatado.Append(cidade.Trim() ?? "");
                    }
                }
                if (!string.IsNullOrWhiteSpace(estado))
                {
                    if (!string.IsNullOrWhiteSpace(cidade) || !string.IsNullOrWhiteSpace(bairro))
                    {
                        enderecoFormatado.Append(", " + estado);
                    }                        
                    else
                    {
                        enderecoFormatado.Append(estado ?? "");                        
                    }
                }                    
            }
            if (!string.IsNullOrWhiteSpace(cep))
            {
                if (!string.IsNullOrWhiteSpace(enderecoFormatado.ToString()))
                    enderecoFormatado.Append("\n");
                enderecoFormatado.Append(Cep(cep));
            }
            // Trim drops the leading space of a complement-only address and any whitespace at the
            // ends.
            return enderecoFormatado.ToString().Trim();
        }

        // Formatação de Estado

        public static List<KeyValuePair<string, string>> estados
        {
            // A new list is built on every read, with the "Nenhum estado" entry (blank sigla) at
            // index 0 followed by EstadosParaSelecao. Changes a caller makes to the returned list
            // do not reach later reads.
            get
            {
                var estados = new List<KeyValuePair<string, string>>();
                estados.Add(new KeyValuePair<string, string>("", "Nenhum estado"));
                estados.AddRange(EstadosParaSelecao);
                return estados;
            }
        }

        public static string NomeEstado(string sigla)
        {
            // Case-sensitive exact match. A blank sigla matches the first entry and yields "Nenhum
            // estado"; an unknown or null one yields an empty string.
            foreach (var estado in estados)
                if (estado.Key.Equals(sigla))
                    return estado.Value;
            return string.Empty;
        }

        public static string SiglaEstado(string nome)
        {
            // The name must match accents and case exactly: "São Paulo" gives "SP", "Sao Paulo" an
            // empty string.
            foreach (var estado in estados)
                if (estado.Value.Equals(nome))
                    return estado.Key;
            return string.Empty;
        }

        public static string SiglaEstado(int index)
        {
            int i = 0;
            // The position counts the blank first entry, so 0 gives "" and 1 gives "AC"; an
            // out-of-range or negative index gives an empty string.
            foreach (var estado in estados)
            {
                if (i == index)
                    return estado.Key;
                i++;
            }

            return string.Empty;
        }

        public static int IndexEstado(string sigla)
        {
            if (string.IsNullOrWhiteSpace(sigla))
                return 0;
            // Counts the entries before the upper-cased match, so "sp" gives 25. When nothing
            // matches, TakeWhile counts all 28 entries, which equals Count, and 0 is returned, as
            // for a blank sigla.
            var posicao = estados.TakeWhile(estado => !estado.Key.Equals(sigla.ToUpper())).Count();
            if (posicao < estados.Count)
                return posicao;
            return 0;
        }

        /// <summary>
        /// Formata número decimal
        /// </summary>
        /// <param name="dados">Representação de um número decimal</param>
        /// <param name="casas">Casas decimais</param>
        /// <returns>Número decimal com casas informadas e separador de milhar</returns>
        public static string NumeroDecimal(decimal? dados, int casas)
        {
            if (!dados.HasValue)
                return string.Empty;
            // The N format uses the current culture's group and decimal separators and exactly
            // casas decimals, rounding as needed: 1234.5 with 2 gives "1.234,50" under pt-BR.
            return dados.Value.ToString("N" + casas);
        }

        public static string NumeroDecimal(decimal? dados, int casas, string unidade)
        {
            if (!dados.HasValue)
                return string.Empty;
            // The unit is appended with no space of its own, so PesoKg passes " Kg".
            return NumeroDecimal(dados.Value, casas) + unidade;
        }

        public static string NumeroDecimal(string dados, int casas)
        {
            // The digits of the text are reread with the last casas as the fraction, then
            // formatted; see ParseNumeroDecimal.
            return ParseNumeroDecimal(dados, casas).ToString("N" + casas);
        }

        public static string FormatarCaractereDigitadoParaNumeroDecimal(string textoDoCampo, string caractereDigitado,
            int casas)
        {
            // Keystroke handling: an empty field formats only the typed character. A blank
            // character means erase and drops the field's last character; otherwise the character
            // is appended. With casas 2, "1,23" plus "4" reads the digits 1234 and becomes
            // "12,34", and an erase on "12,34" gives "1,23".
            if (string.IsNullOrEmpty(textoDoCampo))
            {
                return NumeroDecimal(caractereDigitado, casas);
            }

            if (string.IsNullOrWhiteSpace(caractereDigitado))
            {
                return NumeroDecimal(RemoverUltimoCaractere(textoDoCampo), casas);
            }

            return NumeroDecimal(textoDoCampo + caractereDigitado, casas);
        }

        private static string RemoverUltimoCaractere(string texto)
        {
            // texto must not be empty; the caller only gets here after its empty check.
            var posicaoDoUltimoCaractere = texto.Length - 1;
            return texto.Remove(posicaoDoUltimoCaractere);
        }
        
        public static string NumeroDecimalNulavel(string dados, int casas)
        {
            // Blank input gives an empty string instead of a formatted zero.
            if (!string.IsNullOrWhiteSpace(dados))
                return NumeroDecimal(dados, casas);
            return String.Empty;
        }

        public static decimal ParseNumeroDecimal(string dados, int casas)
        {
            // Only digits survive, so signs and separators are lost, and leading zeros are
            // trimmed.
            dados = Regex.Replace(dados, "[^0-9]", string.Empty).TrimStart('0');
            // Short digit strings are left-padded to one integer digit plus casas: "5" with casas
            // 2 becomes "005" and then "0,05", and an empty string becomes "0,00".
            if (dados.Length < casas + 1)
            {
                dados = dados.PadLeft(casas + 1, '0');
                dados = dados.Substring(0, 1) + Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator +
                        dados.Substring(1);
            }
            else
            {
                // Longer strings get the separator before the last casas digits: "1.234,5" gives
                // the digits 12345 and then "123,45", i.e. 123.45.
                dados = dados.Substring(0, dados.Length - casas) +
                        Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator +
                        dados.Substring(dados.Length - casas, casas);
            }

            // decimal.Parse uses the current culture, the same one whose separator was inserted
            // above. More digits than decimal can hold throw.
            return decimal.Parse(dados);
        }

        public static decimal ParseNumeroDecimalV2(string dados)
        {
            // Unlike ParseNumeroDecimal, separators are read as the culture defines them:
            // "1.234,56" under pt-BR is 1234.56, and invalid text throws.
            return Convert.ToDecimal(dados, Thread.CurrentThread.CurrentCulture);
        }

        public static decimal? ParseNumeroDecimalNulavel(string dados)
        {
            // Blank text yields null instead of reaching Convert.
            if (!string.IsNullOrWhiteSpace(dados))
                return ParseNumeroDecimalV2(dados);
            return null;
        }

        public static string NumeroDecimalInteiro(decimal dados, int casas)
        {
            // Formats with casas decimals, then removes the separator followed by casas zeros: 5
            // with 2 gives "5,00" and then "5", while 5.5 stays "5,50".
            string numero = NumeroDecimal(dados, casas);
            string simbolo = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            for (var i = 0; i < casas; i++)
            {
                simbolo += "0";
            }

            return numero.Replace(simbolo, string.Empty);
        }

        /// <summary>
        /// Formata número decimal
        /// </summary>
        /// <param name="dados">Representação de um número decimal</param>
        /// <param name="casas">Casas decimais</param>
        /// <param name="moeda">Tipo da moeda</param>
        /// <returns>Monetário no formato moeda + " " + 1,234.56</returns>
        public static string Monetario(decimal? dados, int casas = 2, string moeda = "0")
        {
            // A null value prints as zero. With the defaults, 1234.5 gives "R$ 1.234,50" under
            // pt-BR; an unknown moeda code leaves just a leading space before the number.
            return TipoMoeda(moeda) + " " + dados.GetValueOrDefault().ToString("N" + casas);
        }

        /// <summary>
        /// Formata tipo de moeda
        /// </summary>
        /// <param name="tipoMoeda">Index da moeda no Array</param>
        /// <returns>Símbolo da moeda</returns>
        public static string TipoMoeda(string tipoMoeda)
        {
            string sigla=string.Empty;
            // The codes "0" to "3" map to symbols; any other text, null included, returns an empty
            // string.
            switch (tipoMoeda)
            {
                case "0":
                    sigla= "R$";
                    break;
                case "1":
                    sigla= "US$";
                    break;
                case "2":
                    sigla= "€";
                    break;
                case "3":
                    sigla= "Outra";
                    break;
            }
            return sigla;
        }


        // Formatação de Peso KG

        public static string PesoKg(decimal? dados, int casas)
        {

            string unidade = " Kg";
            return NumeroDecimal(dados, casas, unidade) ?? "";
        }

        public static string RemoverAcentos(string stIn)
        {
            return String_RemoveAcentos.RemoveAcentos(stIn);
        }

        public static string ObterNumeros(string stIn)
        {
            if (String.IsNullOrEmpty(stIn)) return String.Empty;
            // Removes every non-digit, and null or empty gives an empty string. Unlike
            // Formatar.SomenteNumeros, a plus sign is dropped too.
            return Regex.Replace(stIn, @"[^\d]", "");
        }

        public static string CodificarEmailSenha(string email, string senha)
        {
            // Base64 of "email:senha" as Encoding.Default bytes, the colon-joined form of HTTP
            // Basic credentials: "a" and "b" give "YTpi".
            return Convert.ToBase64String(Encoding.Default.GetBytes(email +":"+ senha));            
        }

        public static string CriarLabelDoNumeroDoDocumento(string numeroDocumento)
        {
            // Counts every character, so only digit-only input gets a precise label: 11 gives
            // "CPF", 14 gives "CNPJ", anything else "CPF/CNPJ". A null text throws.
            switch (numeroDocumento.Length)
            {
                case 11:
                    return "CPF";
                case 14:
                    return "CNPJ";
                default:
                    return "CPF/CNPJ";
            }
        }

        public static string CriarLabelDoNumeroDoDocumento(TipoPessoa tipoPessoa)
        {
            // Any value other than the two cases falls back to the combined label.
            switch (tipoPessoa)
            {
                case TipoPessoa.J:
                    return "CNPJ";
                case TipoPessoa.F:
                    return "CPF";
                default:
                    return "CPF/CNPJ";
            }
        }

        /// <summary>
        /// Método utilizado para os campos de valores monetários e quantidades, 
        /// </summary>
        /// <param name="valorInicial">O texto que foi digitado no campo</param>
        /// <param name="posicaoNovoValor">A posição onde será realizado a alteração</param>
        /// <param name="quantidadeARemover">A quantidade de caracteres que serão removidos (apenas para remoção com Back)</param>
        /// <param name="valorAInserir">O novo valor do campo</param>
        /// <param name="casasDecimais">Quantidade de casas decimais</param>
        /// <param name="foiSelecionadoValorAnterior">flag de controle para indicar se o usuário selecionou (segurei o botão pressionado) o valor inicial do campo</param>
        /// <returns></returns>
        public static string GerarValorComMascarasDecimais(string valorInicial, int posicaoNovoValor, int quantidadeARemover, string valorAInserir, int casasDecimais,
            bool foiSelecionadoValorAnterior = false)
        {
            // A position outside 0 to the text length returns the text unchanged.
            if (posicaoNovoValor > valorInicial.Length || posicaoNovoValor < 0) return valorInicial;
            string valorNovo = valorInicial.Insert(posicaoNovoValor, valorAInserir);            

            var posicaoMaiorQueZero = posicaoNovoValor > 0;
            // An empty insert means the keystroke was an erase.
            var alterouPorRemocao = valorAInserir == string.Empty;
            var temPosicaoAServeAlterada = posicaoMaiorQueZero && posicaoNovoValor < valorInicial.Length;
            // Typing over a selected previous value only counts when the insertion point lies
            // strictly inside the old text.
            var alterouPorSelecaoValorAnterior = !alterouPorRemocao && temPosicaoAServeAlterada && foiSelecionadoValorAnterior;
            
            // On an erase, or when typing over a selection, quantidadeARemover characters are cut
            // right after the inserted text. Erasing one character at position 4 of "12,34" leaves
            // "12,3".
            if ((alterouPorRemocao && posicaoMaiorQueZero) || alterouPorSelecaoValorAnterior)
            {
                var ultimaPosicaoDoNovoValor = posicaoNovoValor + valorAInserir.Length;
                valorNovo = valorNovo.Remove(ultimaPosicaoDoNovoValor, quantidadeARemover);
            }

            // Keeps digits and any plus sign, padded to at least three so a comma can always go
            // before the last two digits: "123" gives "1,23", and "5" becomes "005" and then
            // "0,05".
            valorNovo = Formatar.SomenteNumeros(valorNovo).PadLeft(3, '0');

            var posicaoParaInserirVirgula = valorNovo.Length - 2;
            valorNovo = valorNovo.Insert(posicaoParaInserirVirgula, ",");

            var valorNovoASerRetornado = string.Empty;

            // TryParse reads with the current culture, where the comma is the decimal separator
            // under pt-BR. A failed parse, a casasDecimais of 0 or a zero value returns an empty
            // string, so erasing every digit clears the field.
            if (Decimal.TryParse(valorNovo, out decimal valorNovoTraduzidoEmDecimal) && casasDecimais != 0 && valorNovoTraduzidoEmDecimal != decimal.Zero)
            {
                // The decimal is turned back into text and run through NumeroDecimal(string),
                // which re-splits its digits using casasDecimais: 1,23 with casasDecimais 3 gives
                // "0,123".
                valorNovoASerRetornado = NumeroDecimal(valorNovoTraduzidoEmDecimal.ToString(), casasDecimais);
            }

            return valorNovoASerRetornado;
        }
    }

    public static class Formatar
    {
        public static string SomenteNumeros(string valor)
        {
            // Removes everything except digits and the plus sign; null counts as empty.
            return Regex.Replace(valor ?? String.Empty, @"[^\d+]", String.Empty);
        }

        public static string NomePDF(Pedidos.IPedido pedido)
        {
            // Status "2" names the file Pedido, and every other status Orcamento. A positive
            // Numero is appended after an underscore, e.g. "Pedido_15.pdf" or "Orcamento.pdf".
            var status = pedido.Status == "2" ? "Pedido" : "Orcamento";
            var numero = pedido.Numero > 0 ? "_" + pedido.Numero : "";
            return status + numero + ".pdf";
        }

        public static string HumanizarData(DateTime data)
        {
            // Compares calendar dates against the local clock; today, yesterday and tomorrow get
            // words.
            if (data.Date.Equals(DateTime.Now.Date))
                return "hoje";
            if (data.Date.Equals(DateTime.Now.AddDays(-1).Date))
                return "ontem";
            if (data.Date.Equals(DateTime.Now.AddDays(1).Date))
                return "amanhã";
            if (data.Date < DateTime.Now.Date) {
                // Past dates count whole days of the full elapsed time, hours included, e.g. three
                // calendar days back at the same clock time gives "3 dias atrás".
                int dias = DateTime.Now.Subtract(data).Days;
                return $"{dias} dias atrás";
            }
            // Future dates count the difference between calendar dates, so two days ahead gives
            // "em 2 dias" whatever the time.
            int diasFuturo = data.Date.Subtract(DateTime.Now.Date).Days;
            return $"em {diasFuturo} dias";
        }
    }

}
