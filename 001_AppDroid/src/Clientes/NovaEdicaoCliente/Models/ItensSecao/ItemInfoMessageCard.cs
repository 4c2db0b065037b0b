/*
 * Item type adding nothing to the base Id and Texto.
 */
namespace App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao
{
    public class ItemInfoMessageCard : BaseItemEdicaoCliente
    {
    }
}
