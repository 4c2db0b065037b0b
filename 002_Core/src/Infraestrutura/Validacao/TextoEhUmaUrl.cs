/*
 * Accepts only absolute URIs whose scheme is http or https.
 */
using System;

namespace Core.Infraestrutura.Validacao
{
    public static class TextoEhUmaUrl
    {
        public static Boolean Executar(String texto)
        {
            Uri uriSegura;

            return Uri.TryCreate(texto, UriKind.Absolute, out uriSegura) &&
                (uriSegura.Scheme == Uri.UriSchemeHttp || uriSegura.Scheme == Uri.UriSchemeHttps);
        }
    }
}
