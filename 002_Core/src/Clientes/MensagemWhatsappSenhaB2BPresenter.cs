/*
 * Builds the WhatsApp text inviting a client to a company's B2B store. The message has a greeting,
 * the company name, the site address and the password on separate lines. It ends with a blank line
 * and a closing sentence that has no trailing newline.
 */
using System.Text;

namespace Core.Clientes
{
    public static class MensagemWhatsappSenhaB2BPresenter
    {
        public static string CriarMensagem(string senhaAcessoB2B, string dominionB2B, string nomeEmpresa)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine("Olá!");
            stringBuilder.AppendLine($"Agora você pode fazer seus pedidos pelo E-commerce B2B da {nomeEmpresa}.");
            stringBuilder.AppendLine($"Acesse já em: {dominionB2B}");
            stringBuilder.AppendLine($"Senha: {senhaAcessoB2B}");
            stringBuilder.AppendLine();
            stringBuilder.Append("Para mais informações, acesse seu e-mail.");

            return stringBuilder.ToString();
        }
    }
}
