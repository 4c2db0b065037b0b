/*
 * Chooses the display name pair and field labels for a customer according to whether a fantasy
 * name exists and the person type.
 */
namespace Core.Clientes.Utils
{
    public static class FormatacaoDadosCliente
    {
        /// <summary>
        /// When nomeFantasia is blank, razaoSocial moves to the first slot and the second becomes
        /// null, e.g. ("  ", "ACME") gives ("ACME", null).
        /// </summary>
        public static (string, string) ObterNomeFantasiaRazaoSocial(string nomeFantasia, string razaoSocial)
        {

            if (!string.IsNullOrWhiteSpace(nomeFantasia))
            {
                return (nomeFantasia, razaoSocial);
            }

            return (razaoSocial, null);
        }        
        
        public static string ObterLabelRazaoSocial(TipoPessoa tipoPessoa)
        {
            // Any TipoPessoa other than J or F gets the combined label.
            return tipoPessoa switch
            {
                TipoPessoa.J => "Razão Social",
                TipoPessoa.F => "Nome",
                _ => "Razão Social/Nome"
            };
        }
        
        public static string ObterLabelNomeFantasia(TipoPessoa tipoPessoa)
        {
            return tipoPessoa switch
            {
                TipoPessoa.J => "Nome Fantasia",
                TipoPessoa.F => "Apelido",
                _ => "Nome Fantasia/Apelido"
            };
        }
    }
}
