/*
 * Link item adding a drawable resource id for its icon and an IndiceAcao.
 */
using AndroidX.Annotations;

namespace App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao
{
    public class ItemLink : BaseItemEdicaoCliente
    {
        [DrawableRes]
        public int Icone { get; set; }
        public IndiceAcaoEdicaoCliente IndiceAcao { get; set; }
    }
}
