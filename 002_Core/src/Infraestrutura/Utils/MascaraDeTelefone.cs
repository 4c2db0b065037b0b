/*
 * Formats phone digits into a mask as the user types, given the field's previous and current text.
 * Both texts are reduced to digits, and the current digits are cut to the last eleven if longer.
 * Eleven digits get the longer mask and fewer digits get the shorter one. The loop then walks the
 * mask, filling '#' slots with digits. The fields hold the digits and the truncation flag for the
 * private predicates, and each call resets them before use.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Core.Infraestrutura.Utils
{
    public class MascaraDeTelefone
    {
        /// <summary>
        /// Digit strings longer than this are cut to their last eleven digits.
        /// </summary>
        private const int QuantidadeMaximaDeDigitosDoTelefone = 11;
        private const char CaracterMascara = '#';
        private const string MascaraTelefoneFixo = "(##) ####-####";
        private const string MascaraTelefoneCelular = "(##) #####-####";

        /// <summary>
        /// These are set at the start of each ObterTextoComMascara call, before the loop and
        /// predicates read them.
        /// </summary>
        private string _textoAntigo;
        private string _textoAtual;
        private bool _quantidadeDeCaracteresExcedeOLimite = false;

        /// <summary>
        /// Keeps only the digits 0–9, so "(11) 9876-5432" becomes "1198765432". Regex.Replace
        /// throws ArgumentNullException for null input, so both arguments of ObterTextoComMascara
        /// must be non-null.
        /// </summary>
        public static string RemoverMascara(string texto) => Regex.Replace(texto, @"[^0-9]", "");

        public string ObterTextoComMascara(string textoAntigo, string textoAtual)
        {
            _textoAntigo = RemoverMascara(textoAntigo);

            _textoAtual = TratarTextoAtual(textoAtual);

            var textoComMascara = new StringBuilder();

            int indiceDoTextoAtual = 0;

            // ObterMascara reads _textoAtual, so it must run after TratarTextoAtual.
            var mascara = ObterMascara();

            for (int indiceDaMascara = 0; indiceDaMascara < mascara.Length; indiceDaMascara++)
            {
                var caractereDaMascara = mascara[indiceDaMascara];

                // While typing (more digits than before), literals are copied as they come. Going
                // from "1" to "11" gives "(11) ", because ')' and ' ' come before the next '#',
                // which then ends the loop.
                if (CaracterPodeSerInseridoDeFormaLiteral(caractereDaMascara))
                {
                    textoComMascara.Append(caractereDaMascara);
                    continue;
                }

                // Covers typing past the limit, where the truncated digits match the old eleven in
                // count, so literals are still written. Old "(11) 98765-4321" plus a typed 5 gives
                // "119876543215", which is cut to "19876543215" and shown as "(19) 87654-3215".
                if (LimiteDoTextoAtualFoiExcedidoECaracterPodeSerInseridoDeFormaLiteral(caractereDaMascara))
                {
                    textoComMascara.Append(caractereDaMascara);
                    continue;
                }

                // True when the index is past the last digit, which ends the output. If the count
                // did not grow and nothing was truncated, as on deletion, literal slots also take
                // a digit: "(11) 9876-5432" to "(11) 9876-543" gives "119876543".
                if (PossivelObterCaracterDoTextoAtualPeloIndice(indiceDoTextoAtual))
                    break;

                var caracterDoTextoAtual = ObterCaracterDoTextoAtualPeloIndice(indiceDoTextoAtual);

                textoComMascara.Append(caracterDoTextoAtual);

                indiceDoTextoAtual += 1;
            }

            return textoComMascara.ToString();
        }

        private string TratarTextoAtual(string textoAtual)
        {
            textoAtual = RemoverMascara(textoAtual);

            if (TelefoneTemQuantidadeDeDigitosMaiorQueOPermitido(textoAtual))
            {

                _quantidadeDeCaracteresExcedeOLimite = true;
                return ObterTextoDescartandoCaracteresIniciais(textoAtual);
            }

            _quantidadeDeCaracteresExcedeOLimite = false;
            return textoAtual;
        }

        private bool TelefoneTemQuantidadeDeDigitosMaiorQueOPermitido(string texto) => texto.Length > QuantidadeMaximaDeDigitosDoTelefone;

        private string ObterTextoDescartandoCaracteresIniciais(string texto) {
            // With twelve digits the start index is 1, keeping the last eleven.
            int indice = texto.Length - QuantidadeMaximaDeDigitosDoTelefone;
            return texto.Substring(indice);
        }

        private string ObterMascara()
        {
            if (TextoTemQuantidadeDeCaracteresDeTelefoneCelular())
                return MascaraTelefoneCelular;

            return MascaraTelefoneFixo;
        }

        /// <summary>
        /// After truncation the digit count is at most eleven, so this is true only for exactly
        /// eleven digits.
        /// </summary>
        private bool TextoTemQuantidadeDeCaracteresDeTelefoneCelular() => _textoAtual.Length > 10;

        private bool CaracterPodeSerInseridoDeFormaLiteral(char caracter) => NaoEhCaracterDaMascara(caracter) && TamanhoDoTextoAtualEhMaiorQueDoTextoAntigo();

        private static bool NaoEhCaracterDaMascara(char caracter) => caracter != CaracterMascara;

        private bool TamanhoDoTextoAtualEhMaiorQueDoTextoAntigo() => _textoAtual.Length > _textoAntigo.Length;

        private bool LimiteDoTextoAtualFoiExcedidoECaracterPodeSerInseridoDeFormaLiteral(char caracter) => NaoEhCaracterDaMascara(caracter) && TamanhoDoTextoAtualEhIgualTextoAntigo() && _quantidadeDeCaracteresExcedeOLimite;

        private bool TamanhoDoTextoAtualEhIgualTextoAntigo() => _textoAtual.Length == _textoAntigo.Length;

        private bool PossivelObterCaracterDoTextoAtualPeloIndice(int indice) => _textoAtual.Length - 1 < indice;

        private char ObterCaracterDoTextoAtualPeloIndice(int indice) => _textoAtual[indice];

    }
}
