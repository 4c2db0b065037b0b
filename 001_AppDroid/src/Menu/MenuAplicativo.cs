/*
 * Builds and drives the navigation drawer menu. Each predefined item shows its icon, title,
 * optional description and badge through an inflated action view. The constructor fills the drawer
 * header with the logged-in company, adds each other company as a hidden menu group, and
 * configures the fixed items with every one starting grey. Tapping the header toggles that group.
 * Clicks recolor the chosen item and store it in a static field shared by all instances. After the
 * menu is rebuilt, SelecionarMenuPeloItemSelecionado uses that field, or a pending id, to restore
 * the highlight.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using AndroidX.DrawerLayout.Widget;
using Core.Colaboradores;
using Core.Infraestrutura;
using Google.Android.Material.Navigation;
using Java.Lang;
using System.Collections.Generic;
using Color = Android.Graphics.Color;

namespace App.Droid.Menu
{
    public sealed class MenuAplicativo : Java.Lang.Object, IMenuItemOnMenuItemClickListener
    {
        private readonly IMenu _menu;
        private readonly View _cabecalho;
        private readonly int _empresaLogadaID;

        /// <summary>
        /// Grey for idle items and black for the selected one. Both are parsed each time
        /// DesselecionarMenu or SelecionarMenu runs.
        /// </summary>
        private const string CorTextoNaoSelecionado = "#757575";
        private const string CorTextoSelecionado = "#000000";

        private readonly AndroidX.DrawerLayout.Widget.DrawerLayout _drawerLayout;
        private readonly NavigationView _navigationView;

        /// <summary>
        /// Whether the company group is shown. It starts false, so the company entries stay hidden
        /// until the header is tapped.
        /// </summary>
        private bool _exibeEmpresas = false;

        /// <summary>
        /// Static, so the last selection outlives this instance and is read by the next
        /// MenuAplicativo. RemoverReferenciaDoItemSelecionado resets it to default. A null MenuItem
        /// makes SelecionarMenuPeloItemSelecionado fall back to the orders item.
        /// </summary>
        private static ItemSelecionadoMenu _ultimoItemSelecionado;

        private int _itemMenuPadraoParaSelecionar = Resource.Id.item_menu_pedidos;

        public MenuAplicativo(
            AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout,
            bool ehIndustria,
            bool ehCliente,
            bool deveExibirMenuPagamento,
            List<ColaboradorMulticonta> colaboradores,
            int empresaLogadaID
            )
        {
            _drawerLayout = drawerLayout;
            _navigationView = _drawerLayout.FindViewById<NavigationView>(Resource.Id.nav_view);
            _empresaLogadaID = empresaLogadaID;
            // The first header view is the one that shows the collaborator and company names.
            // Tapping it shows or hides the company entries.
            _cabecalho = _navigationView.GetHeaderView(0);
            _cabecalho.Click += AoClicarNoCabecalho;

            _menu = _navigationView.Menu;

            // Runs after _empresaLogadaID and _cabecalho are set, because it compares company ids
            // against the first and writes names into the second.
            ConfigurarMenuMulticontas(colaboradores);

            ConfigurarItem(Resource.Id.item_menu_pedidos, Resource.Drawable.manager_cart, "Pedidos", visibilidade: true);

            ConfigurarItem(Resource.Id.item_menu_clientes, Resource.Drawable.manager_contact, "Clientes", visibilidade: true);

            ConfigurarItem(Resource.Id.item_menu_produtos,
                Resource.Drawable.manager_folder,
                (ehIndustria) ? "Produtos" : "Representadas", visibilidade: true);

            // A badge of 0 creates the badge text empty. AtualizarBadgeMenuAgenda fills it in
            // later.
            ConfigurarItem(Resource.Id.item_menu_agenda, Resource.Drawable.manager_calendar, "Agenda", badge: 0);

            ConfigurarItem(Resource.Id.item_menu_relatorios, Resource.Drawable.manager_graphic, "Relatórios e comissões", visibilidade: true);

            ConfigurarItem(
                Resource.Id.item_menu_sistema_online,
                Resource.Drawable.manager_globe,
                "Sistema Online",
                visibilidade: true
            );

            // Shown only when deveExibirMenuPagamento is true. The title depends on whether the
            // account is already a client.
            ConfigurarItem(
                Resource.Id.item_menu_planos_e_pagamentos,
                Resource.Drawable.manager_dolar,
                (ehCliente) ? "Planos e Pagamentos" : "Gostei do teste, quero pagar!",
                visibilidade: deveExibirMenuPagamento
            );

            ConfigurarItem(
                Resource.Id.item_menu_configuracoes,
                Resource.Drawable.manager_gear,
                "Opções"
            );

            // Hidden until ExibirMenuNovidades is called. Its badge is updated by
            // AtualizarBadgeMenuNovidades.
            ConfigurarItem(Resource.Id.item_menu_novidades, Resource.Drawable.manager_rocket, "Novidades", badge: 0, visibilidade: false);

            // Stays hidden until ExibirEAtualizarDescricaoMenuAtualizacao shows it with a
            // description. EsconderMenuAtualizacao hides it again.
            ConfigurarItem(Resource.Id.item_menu_atualizar_aplicativo, Resource.Drawable.manager_reload,
                "Atualizar aplicativo",
                visibilidade: false);

            ConfigurarItem(Resource.Id.item_menu_sugestao, Resource.Drawable.manager_smile, "Fale com a gente! :)");

            ConfigurarItem(
                Resource.Id.item_menu_sincronizar,
                Resource.Drawable.manager_loop,
                "Sincronizar"
            );
        }

        void AoClicarNoCabecalho(object sender, System.EventArgs _)
        {
            _exibeEmpresas = !_exibeEmpresas;
            // The group is looked up through the NavigationView's menu. The id is the same one
            // ConfigurarMenuMulticontas used when it added the company items.
            _navigationView.Menu.SetGroupVisible(Resource.Id.grupo_menu_item_empresa, _exibeEmpresas);
        }

        void ConfigurarMenuMulticontas(List<ColaboradorMulticonta> colaboradores)
        {
            // The logged-in company only fills the header. Every other company becomes a menu item
            // whose item id is its EmpresaID, and OnMenuItemClick later records that id.
            for (var indice = 0; indice < colaboradores.Count; indice++)
            {
                var colaborador = colaboradores[indice];

                if (colaborador.EmpresaID == _empresaLogadaID)
                {
                    ConfigurarEmpresa(colaborador);
                    continue;
                }

                // The order follows the list position. For example, a company at index 2 gets
                // order 3, so the list order is kept even when the logged-in company is skipped.
                var ordem = indice + 1;

                // The title is null because the name is drawn inside the empresa_menu action view,
                // not by the menu item itself.
                var item = _menu.Add(Resource.Id.grupo_menu_item_empresa, colaborador.EmpresaID, ordem, null);
                item.SetActionView(Resource.Layout.empresa_menu);
                ConfiguraItemDeMenuParaTamanhoCorreto(item);

                if (ObterTituloDaEmpresa(item) is AppCompatTextView titulo)
                    titulo.Text = colaborador.NomeEmpresa;

                item.SetOnMenuItemClickListener(this);
            }

            // Applied after all additions so the new entries start in the current toggle state,
            // which is hidden at construction.
            _menu.SetGroupVisible(Resource.Id.grupo_menu_item_empresa, _exibeEmpresas);
        }

        private static void ConfiguraItemDeMenuParaTamanhoCorreto(IMenuItem item)
        {
            // Makes the company row's container wrap its content while it is attached. The
            // predefined items get the same treatment in ConfigurarItem.
            item.ActionView.AddOnAttachStateChangeListener(new AttachStateChangeListener(item.ActionView));
        }

        void ConfigurarEmpresa(ColaboradorMulticonta colaborador)
        {
            _cabecalho.FindViewById<AppCompatTextView>(Resource.Id.header_menu_nome_colaborador).Text = colaborador.NomeColaborador;
            _cabecalho.FindViewById<AppCompatTextView>(Resource.Id.header_menu_nome_empresa).Text = colaborador.NomeEmpresa;
        }

        void ConfigurarItem(int id, int icone, string titulo, string descricao = null, int? badge = null, bool visibilidade = true)
        {
            // The id must exist in the inflated menu and have an action view. The subviews for
            // icon, title, description and badge are each optional, and any missing one is skipped
            // by the type checks.
            var item = _menu.FindItem(id);
            item.ActionView.AddOnAttachStateChangeListener(new AttachStateChangeListener(item.ActionView));

            item.SetVisible(visibilidade);

            if (ObterIconeDoItem(item) is AppCompatImageView imgIcone)
                imgIcone.SetImageResource(icone);

            if (ObterTituloDoItem(item) is AppCompatTextView txtTitulo)
                txtTitulo.Text = titulo;

            // The description view keeps its layout visibility unless a non-empty text is given.
            // Only then is it filled and made visible.
            if (!string.IsNullOrEmpty(descricao))
                ConfigurarTextoDaDescricao(item, descricao);

            if (badge != null)
                ConfigurarTextoDoBadge(item, (int)badge);

            // Every item starts in the grey idle colors. Selection later turns one of them black.
            DesselecionarMenu(item);

            item.SetOnMenuItemClickListener(this);
        }

        View ObterIconeDoItem(IMenuItem item)
        {
            return item.ActionView.FindViewById(Resource.Id.item_menu_icone);
        }

        View ObterTituloDoItem(IMenuItem item)
        {
            return item.ActionView.FindViewById(Resource.Id.item_menu_titulo);
        }

        View ObterDescricaoDoItem(IMenuItem item)
        {
            return item.ActionView.FindViewById(Resource.Id.item_menu_descricao);
        }

        View ObterBadgeDoItem(IMenuItem item)
        {
            return item.ActionView.FindViewById(Resource.Id.item_menu_badge);
        }

        View ObterTituloDaEmpresa(IMenuItem item)
        {
            return item.ActionView.FindViewById(Resource.Id.item_menu_titulo_da_empresa);
        }

        void ConfigurarTextoDaDescricao(IMenuItem item, string descricao)
        {
            if (ObterDescricaoDoItem(item) is AppCompatTextView txtDescricao)
            {
                txtDescricao.Text = descricao;
                txtDescricao.Visibility = ViewStates.Visible;
            }
        }

        void ConfigurarTextoDoBadge(IMenuItem item, int badge)
        {
            if (ObterBadgeDoItem(item) is AppCompatTextView txtBadge)
            {
                // Zero clears the text instead of showing "0". For example, 0 gives an empty badge
                // and 3 gives "3".
                txtBadge.Text = (badge == 0) ? string.Empty : badge.ToString();
            }
        }

        /// <summary>
        /// Clears the shared selection, so the next SelecionarMenuPeloItemSelecionado with no
        /// pending id falls back to the orders item.
        /// </summary>
        public static void RemoverReferenciaDoItemSelecionado()
        {
            _ultimoItemSelecionado = default;
        }

        /// <summary>
        /// Always returns true to mark the click as handled, and always closes the drawer.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            // Se for um item de empresa
            if (item.GroupId == Resource.Id.grupo_menu_item_empresa)
            {
                // Company entries are only recorded, with type Empresa. They are not checked or
                // recolored, so the previously highlighted item keeps its colors.
                _ultimoItemSelecionado = new ItemSelecionadoMenu(item.ItemId, TipoItemMenu.Empresa, item);

                _drawerLayout.CloseDrawer(GravityCompat.Start);
                return true;
            }

            // Only checkable items change colors. The previous highlight is cleared only when it
            // was a regular item that still has a MenuItem reference.
            if (item.IsCheckable)
            {
                item.SetChecked(true);

                if (_ultimoItemSelecionado.TipoItem == TipoItemMenu.Item && _ultimoItemSelecionado.MenuItem != null)
                    DesselecionarMenu(_ultimoItemSelecionado.MenuItem);

                SelecionarMenu(item);
            }

            // Non-checkable items are recorded as the last selection too, even though they were
            // not highlighted.
            _ultimoItemSelecionado = new ItemSelecionadoMenu(item.ItemId, TipoItemMenu.Item, item);

            _drawerLayout.CloseDrawer(GravityCompat.Start);

            return true;
        }

        public void DesselecionarMenu(IMenuItem item)
        {
            if (ObterIconeDoItem(item) is AppCompatImageView imgIcone)
                ImageViewCompat.SetImageTintList(imgIcone, ColorStateList.ValueOf(Color.ParseColor(CorTextoNaoSelecionado)));

            if (ObterTituloDoItem(item) is AppCompatTextView txtTitulo)
                txtTitulo.SetTextColor(ColorStateList.ValueOf(Color.ParseColor(CorTextoNaoSelecionado)));

            if (ObterDescricaoDoItem(item) is AppCompatTextView txtDescricao)
                txtDescricao.SetTextColor(ColorStateList.ValueOf(Color.ParseColor(CorTextoNaoSelecionado)));
        }

        public void SelecionarMenu(IMenuItem item)
        {
            if (ObterIconeDoItem(item) is AppCompatImageView imgIcone)
                ImageViewCompat.SetImageTintList(imgIcone, ColorStateList.ValueOf(Color.ParseColor(CorTextoSelecionado)));

            if (ObterTituloDoItem(item) is AppCompatTextView txtTitulo)
                txtTitulo.SetTextColor(ColorStateList.ValueOf(Color.ParseColor(CorTextoSelecionado)));

            if (ObterDescricaoDoItem(item) is AppCompatTextView txtDescricao)
                txtDescricao.SetTextColor(ColorStateList.ValueOf(Color.ParseColor(CorTextoSelecionado)));
        }

        public static int? ItemMenuParaSelecionar { get; set; } = null;

        /// <summary>
        /// Priority: a pending static id, then the orders item when no MenuItem has been stored,
        /// then the last regular item. When the last selection was a company, nothing is selected.
        /// </summary>
        public void SelecionarMenuPeloItemSelecionado()
        {
            if (ItemMenuParaSelecionar != null)
            {
                SelecionarMenuPeloId((int)ItemMenuParaSelecionar);
                // The pending id is consumed once. Later calls go back to the last selection.
                ItemMenuParaSelecionar = null;
                return;
            }

            if (_ultimoItemSelecionado.MenuItem == null)
            {
                SelecionarMenuPeloId(_itemMenuPadraoParaSelecionar);
                return;
            }

            if (_ultimoItemSelecionado.TipoItem == TipoItemMenu.Item)
            {
                SelecionarMenuPeloId(_ultimoItemSelecionado.Id);
                return;
            }
        }

        public void SelecionarMenuPeloId(int id)
        {
            var item = _menu.FindItem(id);

            // Non-checkable items are ignored, and the stored selection is not changed.
            if (item.IsCheckable)
            {
                item.SetChecked(true);
                SelecionarMenu(item);
                _ultimoItemSelecionado = new ItemSelecionadoMenu(id, TipoItemMenu.Item, item);
            }
        }

        public ItemSelecionadoMenu ObterItemSelecionado()
        {
            return _ultimoItemSelecionado;
        }

        internal void AtualizarBadgeMenuNovidades(int quantidade)
        {
            var item = _menu.FindItem(Resource.Id.item_menu_novidades);
            ConfigurarTextoDoBadge(item, quantidade);
        }

        internal void AtualizarBadgeMenuAgenda(int quantidade)
        {
            var item = _menu.FindItem(Resource.Id.item_menu_agenda);
            ConfigurarTextoDoBadge(item, quantidade);
        }

        /// <summary>
        /// Works like ConfigurarTextoDaDescricao for the sync item. The description view is made
        /// visible every time it is called.
        /// </summary>
        internal void AtualizarDescricaoMenuSincronizacao(string descricao)
        {
            var item = _menu.FindItem(Resource.Id.item_menu_sincronizar);
            if (ObterDescricaoDoItem(item) is AppCompatTextView txtDescricao)
            {
                txtDescricao.Text = descricao;
                txtDescricao.Visibility = ViewStates.Visible;
            }
        }

        internal void ExibirEAtualizarDescricaoMenuAtualizacao(string descricao)
        {
            var item = _menu.FindItem(Resource.Id.item_menu_atualizar_aplicativo);
            // The item is made visible before its description is set, so this call both shows and
            // updates it.
            item.SetVisible(true);
            ConfigurarTextoDaDescricao(item, descricao);
        }

        internal void EsconderMenuAtualizacao()
        {
            var item = _menu.FindItem(Resource.Id.item_menu_atualizar_aplicativo);
            item.SetVisible(false);
        }

        internal void ExibirMenuNovidades()
        {
            var item = _menu.FindItem(Resource.Id.item_menu_novidades);
            item.SetVisible(true);
        }
    }
}
