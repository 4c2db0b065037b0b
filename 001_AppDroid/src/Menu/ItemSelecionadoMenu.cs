/*
 * Immutable value that pairs a drawer item id with its item type and the platform menu item it
 * came from.
 */
using Android.Views;

namespace App.Droid.Menu
{
    public readonly struct ItemSelecionadoMenu
    {
        public ItemSelecionadoMenu(int id, TipoItemMenu tipoItem, IMenuItem menuItem)
        {
            Id = id;
            TipoItem = tipoItem;
            MenuItem = menuItem;
        }

        public int Id { get; }
        public TipoItemMenu TipoItem { get; }
        public IMenuItem MenuItem { get; }
    }
}
