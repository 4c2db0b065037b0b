/*
 * Builds the consent sentence shown when creating an account, as a SpannableString with two
 * clickable links. Executar gives the "Termos de Uso" and "Aviso de Privacidade" phrases each a
 * URLSpan and the blue color. It then centers the whole text and colors it blue. Every step adds
 * spans to the single SpannableString created in the constructor.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using App.Droid.Extensions;
using System;

namespace App.Droid.Usuarios.Presenters
{
    /// <summary>
    /// Configura os links e links coloridos para o Termo de uso e AVISO DE PRIVACIDADE
    /// </summary>
    public class ConfigurarLGPDParaCadastroDeUsuarioPresenter
    {
        private const string Texto = "Ao criar uma conta você concorda com os Termos de Uso da Peltaro. Para saber como tratamos dados pessoais, visite nosso Aviso de Privacidade.";

        private readonly Context _context;
        private readonly SpannableString? _textoFormatado;

        public ConfigurarLGPDParaCadastroDeUsuarioPresenter(Context context)
        {
            _context = context;
            _textoFormatado = new SpannableString(Texto);
        }

        public SpannableString Executar()
        {
            // One color is shared by both links and by the full text.
            var cor = _context.ObterCor(Resource.Color.azul);
            ConfigurarURLTermoDeUso(cor);
            ConfigurarURLAvisoDePrivacidade(cor);
            FormatarTexto(cor);
            return _textoFormatado;
        }

        private void FormatarTexto(Color cor)
        {
            // Both spans cover the full range 0 to Length(). Alignment comes from an AlignmentSpan
            // rather than from the TextView.
            _textoFormatado.SetSpan(new AlignmentSpanStandard(Android.Text.Layout.Alignment.AlignCenter), 0, _textoFormatado.Length(), SpanTypes.ExclusiveExclusive);
            _textoFormatado.SetSpan(new ForegroundColorSpan(cor), 0, _textoFormatado.Length(), SpanTypes.ExclusiveExclusive);

        }

        private void ConfigurarURLAvisoDePrivacidade(Color cor)
        {
            // Link ranges come from searching the constant Texto, from which the spannable was
            // built, so the positions match character for character.
            var (inicio, fim) = ObterInicioEFimDoAvisoDePrivacidade();

            _textoFormatado.SetSpan(new URLSpan("https://docs.google.com/viewer?url=https://peltaro.example/documentos/aviso-de-privacidade.pdf"), inicio, fim, SpanTypes.ExclusiveExclusive);
            _textoFormatado.SetSpan(new ForegroundColorSpan(cor), inicio, fim, SpanTypes.ExclusiveExclusive);
        }

        private void ConfigurarURLTermoDeUso(Color cor)
        {
            (int inicio, int fim) = ObterInicioEFimDaStringDoTermoDeUso();

            _textoFormatado.SetSpan(new URLSpan("https://peltaro.example/termos-e-condicoes/"), inicio, fim, SpanTypes.ExclusiveExclusive);
            _textoFormatado.SetSpan(new ForegroundColorSpan(cor), inicio, fim, SpanTypes.ExclusiveExclusive);
        }

        private (int inicio, int fim) ObterInicioEFimDaStringDoTermoDeUso()
        {
            // The search is ordinal and case-sensitive. If Texto no longer contains this exact
            // literal, IndexOf returns -1 and the span range starts at a negative position.
            var inicio = Texto.IndexOf("Termos de Uso", StringComparison.Ordinal);
            // Example: the phrase starts at index 40, so fim is 40 + 13 = 53, one past its last
            // character, as SetSpan expects.
            var fim = inicio + "Termos de Uso".Length;

            return (inicio, fim);
        }

        private (int inicio, int fim) ObterInicioEFimDoAvisoDePrivacidade()
        {
            var inicio = Texto.IndexOf("Aviso de Privacidade", StringComparison.Ordinal);
            var fim = inicio + "Aviso de Privacidade".Length;

            return (inicio, fim);
        }



    }
}
