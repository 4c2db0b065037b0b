/*
 * Fixed strings for HTTP requests and the privacy screens. Header names and header values sit in
 * parallel classes, so a header such as the record limit pairs NomeCabecalhoHttp.LimitarRegistros
 * with ValorCabecalhoHttp.LimitarRegistros.
 */
namespace Core.Infraestrutura.Requisicoes
{
    public static class Constantes
    {
        public static class NomeCabecalhoHttp
        {
            public const string Authorization = "Authorization";
            public const string Empresa = "TORBETEC-EMPRESA";
            public const string LimitarRegistros = "TORBETEC-LIMITAR-REGISTROS";
            public const string PrimeiraSincronziacao = "PRIMEIRA-SINCRONIZACAO";
        }

        public static class ValorCabecalhoHttp
        {
            /// <summary>
            /// Carries a trailing space so the encoded credentials can be appended directly to form
            /// the Authorization value.
            /// </summary>
            public const string Basic = "Basic ";
            public const string ApplicationJson = "application/json";
            public const string TextHtml = "text/html";
            /// <summary>
            /// Both flag headers are sent with the value "1".
            /// </summary>
            public const string LimitarRegistros = "1";
            public const string PrimeiraSincronziacao = "1";
        }

        /// <summary>
        /// LGPD is Brazil's data protection law; these hold the privacy notice and terms links and
        /// the notice texts shown at sign-up and at login.
        /// </summary>
        public static class LGPD
        {
            /// <summary>
            /// Opens the privacy notice PDF through an online document viewer rather than directly.
            /// </summary>
            public const string URLAvisoDePrivacidade = "https://docs.google.com/viewer?url=https://vendora.example/documentos/aviso-de-privacidade.pdf";
            public const string URLTermoDeUso = "https://vendora.example/termos-e-condicoes/";
            public const string DescricaoLGPDCadastroDeUsuario = "Ao criar uma conta você concorda com os Termos de Uso da Vendora. Para saber como tratamos dados pessoais, visite nosso Aviso de Privacidade.";
            public const string DescricaoLGPDLoginDeUsuario = "Para saber como tratamos dados pessoais, visite nosso Aviso de Privacidade.";
        }
    }
}
