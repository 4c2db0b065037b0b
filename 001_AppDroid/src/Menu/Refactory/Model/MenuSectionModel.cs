using System.Collections.Generic;

namespace App.Droid.Menu.Refactory.Model
{
    /// <summary>
    /// Group of menu rows; MenuListView puts a divider between consecutive sections.
    /// </summary>
    public class MenuSectionModel
    {
        public MenuSectionModel(List<MenuItemBaseModel> itens)
        {
            Itens = itens;
        }

        public List<MenuItemBaseModel> Itens { get; }
    }
}
