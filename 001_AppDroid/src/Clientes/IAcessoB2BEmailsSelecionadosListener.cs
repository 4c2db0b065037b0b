/*
 * Callback through which a caller asynchronously receives selected email addresses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Droid.Clientes
{
    public interface IAcessoB2BEmailsSelecionadosListener
    {
        Task RetornarEmailsSelecionados(List<string> email);
    }
}
