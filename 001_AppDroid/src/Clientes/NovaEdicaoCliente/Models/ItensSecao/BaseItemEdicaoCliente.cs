/*
 * Base item type carrying an integer Id and a Texto string.
 */
namespace App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao
{
    public class BaseItemEdicaoCliente
    {
        public int Id { get; set; }
        public string Texto { get; set; }
    }
}
