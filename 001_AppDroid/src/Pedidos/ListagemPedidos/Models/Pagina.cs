/*
 * Describes tab pages by position (_ordenacao) and title, with helpers for ViewPager2 and
 * TabLayout. ConfiguracaoPaginas labels each tab from the page whose _ordenacao equals the tab's
 * position. ConfigurarSelecaoDeAbas runs a callback whenever a page is selected. An extension
 * reads a FiltroPedidos value's Description attribute.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Android.Content;
using AndroidX.ViewPager2.Widget;
using Core.Pedidos;
using Google.Android.Material.Tabs;
using Java.Lang;

namespace App.Droid.Pedidos.ListagemPedidos.Models
{
    public class Pagina
    {
        public string _titulo { get; }
        public int _ordenacao { get; }

        public Pagina(int ordenacao, string titulo)
        {
            _ordenacao = ordenacao;
            _titulo = titulo;
        }

        public class ConfiguracaoPaginas : Java.Lang.Object, TabLayoutMediator.ITabConfigurationStrategy
        {
            private readonly Context _context;
            private readonly List<Pagina> _paginas;

            public ConfiguracaoPaginas(
                Context context,
                List<Pagina> paginas)
            {
                _context = context;
                _paginas = paginas;
            }

            public void OnConfigureTab(TabLayout.Tab pagina, int position)
            {
                // Example: with pages (0,"A") and (1,"B"), position 1 gets "B". A position with no
                // page gets an empty title, and with duplicates the first match wins.
                var paginaEncontrada = _paginas.FirstOrDefault(it => it._ordenacao == position);

                pagina.SetText(paginaEncontrada?._titulo ?? "");
            }
        }

        public class ConfigurarSelecaoDeAbas : ViewPager2.OnPageChangeCallback
        {
            public System.Action AoSelecionarAba { get; set; }

            public override void OnPageSelected(int position)
            {
                base.OnPageSelected(position);

                // The callback is optional and does not receive the position.
                AoSelecionarAba?.Invoke();
            }
        }
    }

    public static class PaginaTipoExtensions
    {
        public static string ToDescriptionString(this FiltroPedidos val)
        {
            // The enum member is found by the name that ToString returns; a member without
            // DescriptionAttribute yields an empty string.
            var attributes = (DescriptionAttribute[])val
                .GetType()
                .GetField(val.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false);

            return attributes.Length > 0 ? attributes[0].Description : string.Empty;
        }
    }
}
