/*
 * RecyclerView adapter for the customer edit form. GetItemViewType maps each item's type to a cell
 * code, and OnCreateViewHolder turns that code into the matching holder, passing the shared click
 * callback to the holders that accept one. Binding goes through ICriarCampo: a bind with no
 * payload configures the field fully, while a payload (AtualizarItem sends "Validar") refreshes
 * only its validation state. Event handlers are switched on and off as views attach and detach.
 * The remaining methods change the list and send the matching notify calls.
 */
using Android.Runtime;
using Android.Views;
using App.Droid.Clientes.NovaEdicaoCliente.Models;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using App.Droid.Clientes.NovaEdicaoCliente.ViewHolders;
using App.Droid.Utils.Componentes.CampoTexto;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;

namespace App.Droid.Clientes.NovaEdicaoCliente
{
    public class EdicaoClienteAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The codes only need to be distinct and to agree between GetItemViewType and
        /// OnCreateViewHolder; CellTitulo is also the fallback in both.
        /// </summary>
        private const int CellTitulo = 1;
        private const int CellSeletor = 2;
        private const int CellCampoTexto = 3;
        private const int CellIcone = 4;
        private const int CellCampoData = 5;
        private const int CellBotao = 6;
        private const int CellLink = 7;
        private const int CellInfoMessageCard = 8;

        /// <summary>
        /// Not readonly because AdicionarItens with initialize swaps in the caller's list itself,
        /// so later changes by either side affect the same instance.
        /// </summary>
        private List<BaseItemEdicaoCliente> _items;
        private readonly Action<IndiceAcaoEdicaoCliente, View> _viewClick;

        public EdicaoClienteAdapter(Action<IndiceAcaoEdicaoCliente, View> viewClick)
        {
            _items = new List<BaseItemEdicaoCliente>();
            _viewClick = viewClick;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;

            // Any unmatched code, including CellTitulo, gets a TituloHolder.
            switch (viewType)
            {
                case CellSeletor:
                    viewHolder = SeletorHolder.Criar(parent, _viewClick);
                    break;
                case CellCampoTexto:
                    viewHolder = CampoTextoHolder.Criar(parent, _viewClick);
                    break;
                case CellIcone:
                    viewHolder = CampoIconeHolder.Criar(parent);
                    break;
                case CellCampoData:
                    viewHolder = CampoDataHolder.Criar(parent);
                    break;
                case CellBotao:
                    viewHolder = BotaoHolder.Criar(parent, _viewClick);
                    break;
                case CellLink:
                    viewHolder = LinkHolder.Criar(parent, _viewClick);
                    break;
                case CellInfoMessageCard:
                    viewHolder = InfoMessageCardHolder.Criar(parent);
                    break;
                default:
                    viewHolder = TituloHolder.Criar(parent);
                    break;
            }

            return viewHolder!;
        }

        public override int GetItemViewType(int position)
        {
            BaseItemEdicaoCliente itemBase = _items[position];

            if (itemBase is ItemSeletor)
                return CellSeletor;

            // Order matters here: a text field with Data input type becomes a date cell even if it
            // also has an icon.
            if (itemBase is ItemCampoTexto itemCampoTexto)
            {
                //data
                if (itemCampoTexto.InputType == CampoTextoInputType.Data)
                    return CellCampoData;

                //icone
                if (itemCampoTexto.Icone.HasValue)
                    return CellIcone;

                return CellCampoTexto;
            }

            if (itemBase is ItemBotao)
                return CellBotao;

            if (itemBase is ItemLink)
                return CellLink;

            if (itemBase is ItemInfoMessageCard)
                return CellInfoMessageCard;

            // Anything not matched above, including a plain base item, is shown as a title.
            return CellTitulo;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Passes an empty payload list so a plain bind always takes the full Configurar path.
            OnBindViewHolder(holder, position, new List<Java.Lang.Object>());
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
        {
            // Set on every bind, which keeps this holder out of RecyclerView's recycle pool.
            holder.IsRecyclable = false;

            // Any payload, whatever its content, triggers only the validation refresh. Holders
            // that do not implement ICriarCampo are left untouched in both paths.
            if (payloads.Count == 0)
            {
                (holder as ICriarCampo)?.Configurar(_items[position]);
            }
            else
            {
                (holder as ICriarCampo)?.AtualizarValidacoesEstado(_items[position]);
            }
        }

        public override int ItemCount => _items.Count;

        /// <summary>
        /// Pairs with OnViewDetachedFromWindow so field events are active only while the view is on
        /// screen.
        /// </summary>
        public override void OnViewAttachedToWindow(Java.Lang.Object holder) => (holder as ICriarCampo)?.HabilitarEventos();

        public override void OnViewDetachedFromWindow(Java.Lang.Object holder) => (holder as ICriarCampo)?.DesabilitarEventos();

        /// <summary>
        /// Appending notifies only the tail range. Example: 5 items plus 3 new gives a count of 8,
        /// so the inserted range starts at 8 - 3 = 5 with length 3.
        /// </summary>
        public void AdicionarItens(bool initialize, List<BaseItemEdicaoCliente> dados)
        {
            if (initialize)
            {
                _items = dados;
                NotifyDataSetChanged();
            }
            else
            {
                _items.AddRange(dados);
                NotifyItemRangeInserted(_items.Count - dados.Count, dados.Count);
            }
        }

        /// <summary>
        /// Finds the anchor with IndexOf (first match by Equals) and inserts right after it; a
        /// missing anchor leaves the list and the view unchanged.
        /// </summary>
        public void AdicionarItem(BaseItemEdicaoCliente itemPosicaoInicial, BaseItemEdicaoCliente novoItem)
        {
            var inicio = _items.IndexOf(itemPosicaoInicial);

            if (inicio == -1)
                return;

            _items.Insert(inicio + 1, novoItem);
            NotifyItemInserted(inicio + 1);
        }

        /// <summary>
        /// Replaces the item in place at the first matching index and notifies with the "Validar"
        /// payload, so the holder only refreshes validation state.
        /// </summary>
        public void AtualizarItem(BaseItemEdicaoCliente item)
        {
            var indice = _items.IndexOf(item);
            if (indice == -1) return;

            _items[indice] = item;
            NotifyItemChanged(indice, "Validar");
        }

        public void RemoverItens(bool reset, List<BaseItemEdicaoCliente> dados)
        {
            if (reset)
            {
                _items.Clear();
                NotifyDataSetChanged();
                return;
            }

            // Removes dados.Count - 1 items from the end; the entries of dados are not looked up.
            // Example: 10 items and a dados of 4 removes 3, and after removal the count of 7 is
            // the first removed position that is notified.
            var quantidadeItemExcluir = dados.Count - 1;
            _items.RemoveRange(_items.Count - quantidadeItemExcluir, quantidadeItemExcluir);
            NotifyItemRangeRemoved(_items.Count, quantidadeItemExcluir);
        }

        /// <summary>
        /// Returns the live list, not a copy; changes made through it send no notifications.
        /// </summary>
        public List<BaseItemEdicaoCliente> RecuperarItens() => _items;
    }
}
