/*
 * An abstract holder for a named, numbered list of selection items, kept in a SortedSet that uses
 * this instance as its comparer. The set orders items by Ordem and then by Id. Adding, removing,
 * selecting and deselecting go through the set and raise matching events carrying the item's id.
 * Selection is also exposed as an Rx observable over the ItemSelecionado event. Subclasses define
 * what counts as filled and may override adding, selecting and reset. Lookups by id scan the set:
 * ObterPorId throws when the id is absent, while ObterPorIdOuDefault returns null.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Collections.Generic;
using Core.Infraestrutura.Validacao.Interfaces;

namespace Core.Infraestrutura
{
    public abstract class SelectViewModelBase : IComparer<SelectItemViewModel>, IDisposable
    {
        public event EventHandler<ItemEventArgs> ItemSelecionado;
        public event EventHandler<ItemEventArgs> ItemDesselecionado;
        public event EventHandler<ItemEventArgs> ItemAdicionado;
        public event EventHandler<ItemEventArgs> RemovendoItem;
        public event EventHandler<ItemEventArgs> ItemRemovido;

        /// <summary>
        /// Each subscription attaches a handler to ItemSelecionado and detaches it when the
        /// subscription is disposed. Subscribers get only the event arguments.
        /// </summary>
        public IObservable<ItemEventArgs> ItemSelecionadoObservable;
        
        protected const int IdIrrelevanteOuInexistente = 0;

        public abstract Boolean Preenchido { get; }
        /// <summary>
        /// Uniqueness and position come from Compare, not from Equals. An item's Ordem and Id must
        /// stay unchanged while it is in the set, or ordering and removal by comparer break.
        /// </summary>
        protected readonly SortedSet<SelectItemViewModel> _itens;
        /// <summary>
        /// The message used when the name is blank. It is virtual so subclasses can supply their
        /// own text.
        /// </summary>
        protected virtual string NaoFoiInformadoONome => "Não foi informado o nome";
        public int Id { get; }
        public string Nome { get; }
        public IReadOnlyCollection<SelectItemViewModel> Itens => _itens;

        public int Compare(SelectItemViewModel x, SelectItemViewModel y)
        {
            return CompararItems(x, y);
        }

        protected SelectViewModelBase(string nome)
            : this(0,
                  nome)
        { }

        protected SelectViewModelBase(int id,
            string nome)
        {
            // Passing this as comparer is fine before the fields are set, because Compare only
            // calls static helpers.
            _itens = new SortedSet<SelectItemViewModel>(comparer: this);

            // A whitespace-only name is rejected with ArgumentNullException too, not only null.
            if (String.IsNullOrWhiteSpace(nome))
            {
                throw new ArgumentNullException(nameof(nome),
                    NaoFoiInformadoONome);
            }

            this.Id = id;
            this.Nome = nome;

            this.ItemSelecionadoObservable = Observable
                .FromEventPattern<ItemEventArgs>(h => this.ItemSelecionado += h, h => this.ItemSelecionado -= h)
                .Select(e => e.EventArgs);
        }

        /// <summary>
        /// Returns true when some item has this id.
        /// </summary>
        public bool ExisteItem(int itemId)
        {
            var item = ObterPorIdOuDefault(itemId);
            return item != null;
        }

        public SelectItemViewModel ObterPorIdOuDefault(int id)
        {
            return _itens.FirstOrDefault(i => i.Id == id);
        }
        
        public SelectItemViewModel ObterPorId(int id)
        {
            // First throws InvalidOperationException when no item has the id.
            return _itens.First(i => i.Id == id);
        }

        public virtual void Reiniciar()
        {
            foreach (var item in _itens)
            {
                item.Reiniciar();
            }
        }

        protected void NotificarItemSelecionado(int id)
        {
            // The null-conditional makes this a no-op with no subscribers. The same holds for the
            // other notifiers.
            ItemSelecionado?.Invoke(this, id);
        }

        protected void NotificarItemDesselecionado(int id)
        {
            ItemDesselecionado?.Invoke(this, id);
        }

        protected void NotificarItemAdicionado(int id)
        {
            ItemAdicionado?.Invoke(this, id);
        }

        protected void NotificarItemRemovido(int id)
        {
            ItemRemovido?.Invoke(this, id);
        }

        protected void NotificarRemovendoItem(int id)
        {
            RemovendoItem?.Invoke(this, id);
        }

        public void AdicionarItens(IEnumerable<SelectItemViewModel> itens)
        {
            // Materialising first means a lazy source is enumerated once, and a query over _itens
            // is not enumerated while the set changes.
            AdicionarItens(itens.ToArray());
        }

        public void AdicionarItens(params SelectItemViewModel[] itens)
        {
            foreach (var item in itens)
            {
                AdicionarItem(item);
            }
        }

        /// <summary>
        /// AddOrException throws on a comparer duplicate, so the event fires only after a
        /// successful add.
        /// </summary>
        public virtual void AdicionarItem(SelectItemViewModel item)
        {
            _itens.AddOrException(item);
            NotificarItemAdicionado(item.Id);
        }

        /// <summary>
        /// RemovendoItem fires before removal and ItemRemovido after. The return value of Remove is
        /// not checked, so both fire even for an item that was not in the set.
        /// </summary>
        public void RemoverItem(SelectItemViewModel item)
        {
            NotificarRemovendoItem(item.Id);

            _itens.Remove(item);

            NotificarItemRemovido(item.Id);
        }

        public void SelecionarItem(SelectItemViewModel item)
        {
            SelecionarItem(item.Id);
        }

        /// <summary>
        /// The event fires on every call, even if the item was already selected. DesselecionarItem,
        /// by contrast, notifies only on a real change.
        /// </summary>
        public virtual void SelecionarItem(int id)
        {
            var item = ObterPorId(id);
            item.EstaSelecionado = true;

            NotificarItemSelecionado(id);
        }

        public void DesselecionarItem(SelectItemViewModel item)
        {
            DesselecionarItem(item.Id);
        }

        public void DesselecionarItem(int id)
        {
            var item = ObterPorId(id);

            // The old flag is kept so the event fires only when the item actually was selected.
            var estavaSelecionado = item.EstaSelecionado;
            item.EstaSelecionado = false;

            if (estavaSelecionado)
            {
                NotificarItemDesselecionado(id);
            }
        }

        /// <summary>
        /// Order first, then id. For example, Ordem 0/Id 9 sorts before Ordem 1/Id 3, and Ordem
        /// 1/Id 3 sorts before Ordem 1/Id 5. Two distinct items with the same Ordem and Id compare
        /// as 0, so the set treats them as duplicates.
        /// </summary>
        private static int CompararItems(SelectItemViewModel x, SelectItemViewModel y)
        {
            // When x == y holds, the comparison ends with 0 before any field is read.
            if (x == y)
            {
                return 0;
            }

            if (ItensPossuemMesmaOrdem(x, y))
            {
                return CompararItensPorId(x, y);
            }
            
            return CompararItensPorOrdem(x, y);
        }

        private static bool ItensPossuemMesmaOrdem(SelectItemViewModel x, SelectItemViewModel y)
        {
            return x.Ordem == y.Ordem;
        }

        private static int CompararItensPorId(SelectItemViewModel x, SelectItemViewModel y)
        {
            return x.Id.CompareTo(y.Id);
        }

        private static int CompararItensPorOrdem(SelectItemViewModel x, SelectItemViewModel y)
        {
            return x.Ordem.CompareTo(y.Ordem);
        }

        public virtual void Dispose()
        {
            // Empties the set. Handlers attached to the events are left in place.
            _itens?.Clear();
        }
    }
}
