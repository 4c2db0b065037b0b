/*
 * Item adding a Habilitado flag and an IndiceAcao to the base.
 */
namespace App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao
{
    public class ItemBotao : BaseItemEdicaoCliente
    {
        public bool Habilitado { get; set; }
        public IndiceAcaoEdicaoCliente IndiceAcao { get; set; }
    }
}
