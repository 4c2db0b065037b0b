/*
 * Lists the email addresses stored for one client.
 */
using System.Collections.Generic;

namespace Core.Emails
{
    public interface IEmailGateway
    {
        List<string> ObterEmailsPorClienteId(int clienteId);
    }
}
