/*
 * A menu provider configured through its properties. OnCreateMenu inflates MenuRes and can recolor
 * the item titles, and OnMenuItemSelected passes clicks to SelecionarItem. MenuProviderBuilder
 * fills these properties, and RemoverProvider detaches a provider from an activity that acts as
 * IMenuHost.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using View = Android.Views.View;

namespace App.Droid.Utils.Menu
{
    public class MenuProvider : Java.Lang.Object, IMenuProvider
    {
        public Action<IMenuItem> SelecionarItem { get; set; }
        public int MenuRes { get; set; }
        public bool EhFragment { get; set; }
        public Color? MenuItemTextColor { get; set; }

        public static void RemoverProvider(Activity activity, global::App.Droid.Utils.Menu.MenuProvider menuProvider)
        {
            // The activity must implement IMenuHost, or this cast throws.
            var menuHost = (IMenuHost)activity;
            menuHost.RemoveMenuProvider(menuProvider);
        }

        public void OnCreateMenu(IMenu menu, MenuInflater menuInflater)
        {
            // Zero means no menu resource was set, so no items are added.
            if (MenuRes == 0)
            {
                return;
            }

            if (EhFragment)
            {
                // For fragments, items already in the menu are cleared first, so only this
                // resource's items remain.
                menu.Clear();
            }

            menuInflater.Inflate(MenuRes, menu);

            if (MenuItemTextColor.HasValue)
            {
                AlterarCorMenuItemTexto(menu, MenuItemTextColor.Value);
            }
        }

        public bool OnMenuItemSelected(IMenuItem menuItem)
        {
            if (SelecionarItem is null)
            {
                // Returning false leaves the item unhandled, so other handlers can still process
                // it.
                return false;
            }

            SelecionarItem.Invoke(menuItem);

            return true;
        }

        private static void AlterarCorMenuItemTexto(IMenu menu, Color cor)
        {
            for (var i = 0; i < menu.Size(); i++)
            {
                var menuItem = menu.GetItem(i);

                if (menuItem is null)
                {
                    // The loop stops at the first null item, leaving any later items uncolored.
                    return;
                }

                var spanString = new SpannableString(menuItem.TitleFormatted);
                // The span runs from 0 to the title's length, so it colors the whole title.
                spanString.SetSpan(new ForegroundColorSpan(cor), 0, spanString.Length(), 0);

                menuItem.SetTitle(spanString);
            }
        }
    }
}
