using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;

namespace App.Droid.Extensions
{

    public static class IMenuExtensions
    {
        // Deve ser feito da forma artesanal abaixo, pois o BackgroundTintColor estava afetando o título do item do menus
        // foram usadas diversas soluções(todos os itens do menu) 
        // mas nenhuma delas obteve sucesso, acredita-se que o androidAPI precisa ser atualizado.
        public static void AtribuirCorAoTituloDoMenuItem(this IMenu @this, int menuItemId, Color color)
        {
            // A missing item is ignored, so one menu may be used where the id is absent.
            var menuItem = @this.FindItem(menuItemId);

            if (menuItem == null) return;
            var spannableString = new SpannableString(menuItem.TitleFormatted);
            // The colour covers the whole title, from offset 0 to its length.
            spannableString.SetSpan(new ForegroundColorSpan(color), 0, spannableString.Length(), 0);
            menuItem.SetTitle(spannableString);
        }
    }
}
