/*
 * Maps each MenuItemBaseModel to a RecyclerView row. GetItemViewType reads the model's TipoDaView,
 * OnCreateViewHolder inflates the matching layout and holder, and OnBindViewHolder passes the
 * model to the holder's Configurar. Configurar stores the item for the click and applies its
 * visibility, then calls the subclass's Preencher, which draws the fields of that row type. The
 * casts in Preencher depend on each model's TipoDaView matching the holder built for it.
 * AdicionarDados swaps the whole list; AtualizarItens redraws a single row.
 */
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Menu.Refactory.Model;

namespace App.Droid.Menu.Refactory
{
    /// <summary>
    /// Draws the side menu rows. It keeps the very list it is given, so MenuListView can change that
    /// list and only notify the adapter.
    /// </summary>
    public class MenuListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// May be null: ItemCount then reports 0 and no row is bound.
        /// </summary>
        private List<MenuItemBaseModel> _dados;

        public MenuListAdapter(List<MenuItemBaseModel> dados)
        {
            _dados = dados;
        }

        public void AdicionarDados(List<MenuItemBaseModel> dados)
        {
            // Replaces the reference rather than merging. NotifyDataSetChanged redraws every row,
            // because old and new positions cannot be compared.
            _dados = dados;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Redraws only the row of the given item; an item not in the list changes nothing.
        /// </summary>
        public void AtualizarItens(MenuItemBaseModel item)
        {
            // IndexOf uses Equals, which the shown models do not override. The same instance that
            // sits in the list must therefore be passed; an equal-looking copy finds nothing.
            var posicao = _dados.IndexOf(item);
            if (posicao >= 0)
            {
                NotifyItemChanged(posicao);
            }
        }

        public override int ItemCount => _dados?.Count ?? 0;

        /// <summary>
        /// An empty list reports the regular item type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // The bounds check also covers a null list, because ItemCount is 0 then.
            if (position < 0 || position >= ItemCount)
                return MenuItemModel.TipoView;

            return _dados[position].TipoDaView;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            // viewType is the TipoView constant returned by GetItemViewType: 1 gives a message
            // row, 2 a divider and 3 a company row. 0 and any other value get the regular item
            // layout.
            switch (viewType)
            {
                case MenuMensagemModel.TipoView:
                    return new MenuMensagemViewHolder(inflater.Inflate(Resource.Layout.item_menu_mensagem, parent, false));
                case MenuDividerModel.TipoView:
                    return new MenuDividerViewHolder(inflater.Inflate(Resource.Layout.item_menu_divisor, parent, false));
                case MenuEmpresaModel.TipoView:
                    return new MenuEmpresaViewHolder(inflater.Inflate(Resource.Layout.item_menu_empresa, parent, false));
                default:
                    return new MenuItemViewHolder(inflater.Inflate(Resource.Layout.item_menu_lista, parent, false));
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The holder was created for this position's view type, and all four holder classes
            // derive from MenuViewHolderBase, so this cast holds for every row.
            var item = _dados[position];
            ((MenuViewHolderBase)holder).Configurar(item);
        }

        private abstract class MenuViewHolderBase : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The item bound last. It stays null until the first Configurar, so a tap before
            /// binding does nothing.
            /// </summary>
            private MenuItemBaseModel _item;

            protected MenuViewHolderBase(View itemView) : base(itemView)
            {
                // The holder is reused for other rows, so the click reads the item bound last.
                itemView.Click += (sender, args) => _item?.Executar();
            }

            public void Configurar(MenuItemBaseModel item)
            {
                _item = item;
                // Hidden rows keep their place in the list but take no space.
                ItemView.Visibility = item.Visibilidade ? ViewStates.Visible : ViewStates.Gone;
                // Preencher runs for hidden rows too, so a row stays filled even while collapsed.
                Preencher(item);
            }

            protected abstract void Preencher(MenuItemBaseModel item);
        }

        private class MenuItemViewHolder : MenuViewHolderBase
        {
            /// <summary>
            /// Text and tint colours: black for the selected entry, grey for the rest.
            /// </summary>
            private const string CorTextoNaoSelecionado = "#757575";
            private const string CorTextoSelecionado = "#000000";

            private readonly ImageView _icone;
            private readonly TextView _titulo;
            private readonly TextView _descricao;
            private readonly TextView _badge;

            public MenuItemViewHolder(View itemView) : base(itemView)
            {
                _icone = itemView.FindViewById<ImageView>(Resource.Id.item_menu_lista_icone);
                _titulo = itemView.FindViewById<TextView>(Resource.Id.item_menu_lista_titulo);
                _descricao = itemView.FindViewById<TextView>(Resource.Id.item_menu_lista_descricao);
                _badge = itemView.FindViewById<TextView>(Resource.Id.item_menu_lista_badge);
            }

            protected override void Preencher(MenuItemBaseModel item)
            {
                var menuItem = (MenuItemModel)item;
                _icone.SetImageResource(menuItem.Icone);
                _titulo.Text = menuItem.Titulo;

                _descricao.Text = menuItem.Descricao;
                // A null or empty description collapses its line, leaving the title as the only
                // text.
                _descricao.Visibility = string.IsNullOrEmpty(menuItem.Descricao) ? ViewStates.Gone : ViewStates.Visible;

                // A count of 0 clears the badge instead of showing "0".
                _badge.Text = menuItem.Badge == 0 ? string.Empty : menuItem.Badge.ToString();
                _badge.Visibility = menuItem.Badge == 0 ? ViewStates.Gone : ViewStates.Visible;

                // One ColorStateList tints the icon and both texts. The whole row changes colour
                // when EstaSelecionado changes and the row is rebound, for example through
                // AtualizarItens.
                var cor = ColorStateList.ValueOf(Color.ParseColor(menuItem.EstaSelecionado ? CorTextoSelecionado : CorTextoNaoSelecionado));
                ImageViewCompat.SetImageTintList(_icone, cor);
                _titulo.SetTextColor(cor);
                _descricao.SetTextColor(cor);
            }
        }

        private class MenuMensagemViewHolder : MenuViewHolderBase
        {
            private readonly TextView _texto;

            public MenuMensagemViewHolder(View itemView) : base(itemView)
            {
                _texto = itemView.FindViewById<TextView>(Resource.Id.item_menu_mensagem_texto);
            }

            protected override void Preencher(MenuItemBaseModel item)
            {
                // Message rows take their text from Descricao, which MenuMensagemModel's
                // constructor sets.
                _texto.Text = item.Descricao;
            }
        }

        private class MenuDividerViewHolder : MenuViewHolderBase
        {
            private readonly ImageView _imagem;

            public MenuDividerViewHolder(View itemView) : base(itemView)
            {
                _imagem = itemView.FindViewById<ImageView>(Resource.Id.item_menu_divisor_imagem);
            }

            protected override void Preencher(MenuItemBaseModel item)
            {
                // Drawable is the resource id passed to MenuDividerModel's constructor.
                _imagem.SetImageResource(((MenuDividerModel)item).Drawable);
            }
        }

        private class MenuEmpresaViewHolder : MenuViewHolderBase
        {
            private readonly TextView _nome;

            public MenuEmpresaViewHolder(View itemView) : base(itemView)
            {
                _nome = itemView.FindViewById<TextView>(Resource.Id.item_menu_empresa_nome);
            }

            protected override void Preencher(MenuItemBaseModel item)
            {
                // Only the company name is drawn. The company id lives in MenuId and is used only
                // when the row is tapped.
                _nome.Text = ((MenuEmpresaModel)item).NomeEmpresa;
            }
        }
    }
}
