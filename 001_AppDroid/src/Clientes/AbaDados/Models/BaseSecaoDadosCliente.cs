/*
 * Section with text only; the mappers use bare instances as header rows.
 */
namespace App.Droid.Clientes.AbaDados.Models;

public class BaseSecaoDadosCliente
{
    public string Texto;
}
