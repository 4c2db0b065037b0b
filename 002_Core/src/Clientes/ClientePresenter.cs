/*
 * Formats client fields for display, joining city and state and formatting the CNPJ field, which
 * holds either a CPF or a CNPJ.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Utils;

namespace Core.Clientes
{
    public class ClientePresenter
    {
        public string ObterCidadeEEstado(Cliente cliente)
        {
            // Null or empty parts are skipped. City "Campinas" with a null state gives "Campinas",
            // and both empty give "".
            var enderecos = new List<string> { cliente.Cidade, cliente.Estado };

            return string.Join(", ", enderecos.Where(endereco => !string.IsNullOrEmpty(endereco)));
        }

        public string ObterCpfOuCnpj(Cliente cliente)
        {
            // A blank CNPJ returns "" without calling the formatter.
            if (ClienteTemCpfOuCnpjPreenchido(cliente))
            {
                return Formatacao.CpfCnpj(cliente.CNPJ);
            }

            return string.Empty;
        }

        private bool ClienteTemCpfOuCnpjPreenchido(Cliente cliente)
        {
            return !string.IsNullOrWhiteSpace(cliente.CNPJ);
        }
    }
}
