/*
 * Extends ItemCampoTexto with an integer CasasDecimais, keeping every text-field property.
 */
namespace App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao
{
    public class ItemCampoNumerico : ItemCampoTexto
    {
        public int CasasDecimais { get; set; }
    }
}
