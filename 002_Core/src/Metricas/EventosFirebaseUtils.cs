/*
 * Helpers for analytics events. One turns an email into a fixed-length hashed identifier. The
 * other logs a titles-opened event and, for known pairs of event name and status, a second click
 * event. Both log calls pass the same company id and connectivity flag.
 */
using Core.Clientes.Titulos;
using Core.Metricas.Interfaces;
using System.Text;

namespace Core.Metricas
{
    public static class EventosFirebaseUtils
    {
        public static string PadronizarEmailParaEnvioAoFirebase(string email)
        {
            // Lowercasing first makes differently cased spellings of the same email hash alike. A
            // null email throws NullReferenceException.
            var inputBytes = Encoding.UTF8.GetBytes(email.ToLower());
            byte[] hash;
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
                hash = sha256.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            // SHA-256 gives 32 bytes, which is 64 lowercase hex characters, and only the first 36
            // are kept.
            return sb.ToString().Substring(0, 36);
        }

        public static void RegistrarEventosTitulos(IMetricas metricas, string nomeEventoFirebaseAcessouTitulos, int empresaId, StatusTitulosAbertosDoCliente statusTitulosCliente, bool possuiConexaoInternet)
        {
            metricas.LogarEvento(nomeEventoFirebaseAcessouTitulos, empresaId, possuiConexaoInternet);

            var nomeEventoFirebaseAberturaModalNegociacao = ObterNomeEventoClicouTituloAbertoOuVencido(nomeEventoFirebaseAcessouTitulos, statusTitulosCliente);
            // Event names or statuses outside the mapped pairs log only the primary event.
            if (nomeEventoFirebaseAberturaModalNegociacao == null)
                return;

            metricas.LogarEvento(nomeEventoFirebaseAberturaModalNegociacao, empresaId, possuiConexaoInternet);
        }

        private static string ObterNomeEventoClicouTituloAbertoOuVencido(string nomeEventoPrincipalTitulos, StatusTitulosAbertosDoCliente statusTitulos)
        {
            switch (nomeEventoPrincipalTitulos)
            {
                case "abriu_titulos_pela_listagem_clientes" when statusTitulos == StatusTitulosAbertosDoCliente.PossuiTitulosAbertos:
                    return "clicou_titulo_aberto_listagem_clientes";
                // Each case guard pairs a source event with a status. For example,
                // "abriu_titulos_pela_listagem_clientes" with PossuiTitulosVencidos also logs
                // "clicou_titulo_vencido_listagem_clientes".
                case "abriu_titulos_pela_listagem_clientes" when statusTitulos == StatusTitulosAbertosDoCliente.PossuiTitulosVencidos:
                    return "clicou_titulo_vencido_listagem_clientes";

                case "abriu_titulos_pelo_detalhamento_cliente" when statusTitulos == StatusTitulosAbertosDoCliente.PossuiTitulosAbertos:
                    return "clicou_titulo_aberto_detalhamento_cliente";
                case "abriu_titulos_pelo_detalhamento_cliente" when statusTitulos == StatusTitulosAbertosDoCliente.PossuiTitulosVencidos:
                    return "clicou_titulo_vencido_detalhamento_cliente";

                default: return null;
            }
        }
    }
}
