/*
 * Reads a client's e-mail addresses directly from vendas_email in id order, returning only the
 * email column. The factory returns a new gateway on each call.
 */
using System.Collections.Generic;
using Core.Infraestrutura.Database;

namespace Core.Emails
{
    public class EmailGatewaySQLite : IEmailGateway
    {
        public List<string> ObterEmailsPorClienteId(int clienteId)
        {
            // The ? placeholder is bound to clienteId as a query parameter.
            return MobileBD.bd.database.QueryScalars<string>(@"SELECT email
                                                                 FROM vendas_email
                                                                WHERE cliente_id = ?
                                                             ORDER BY id",
                clienteId);
        }
    }

    public static class EmailGatewaySQLiteFactory
    {
        public static IEmailGateway Make()
        {
            return new EmailGatewaySQLite();
        }
    }
}
