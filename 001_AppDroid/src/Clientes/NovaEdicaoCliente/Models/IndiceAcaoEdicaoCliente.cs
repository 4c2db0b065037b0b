/*
 * Client edit actions with explicit indexes zero to five; casting an int in that range gives the
 * matching action.
 */
namespace App.Droid.Clientes.NovaEdicaoCliente.Models
{
    public enum IndiceAcaoEdicaoCliente
    {
        Seletor = 0,
        Upload = 1,
        Limpar = 2,
        Completar = 3,
        Link = 4,
        ActionDocumento = 5
    }
}
