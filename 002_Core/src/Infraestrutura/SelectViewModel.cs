/*
 * A single-choice list built on the sorted item set of SelectViewModelBase, optionally seeded with
 * an empty option at construction. The current selection is never stored; it is worked out on each
 * read as the first flagged item, else the default-flagged item, else the first item, else a fresh
 * empty option. SelecionarItem clears the current flag before the base marks the new item, and
 * AdicionarItem unflags new items once a non-zero item is selected, which keeps the list to one
 * selection. AtualizarViewState rebuilds every item from a SelectViewState and reselects by id,
 * falling back to the default.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Core.Infraestrutura.Validacao.Interfaces;

namespace Core.Infraestrutura
{
    public class SelectViewModel : SelectViewModelBase
    {
        public SelectViewModel(String nome,
            Boolean makeOpcaoVazia = true)
            : this(0,
                nome,
                makeOpcaoVazia)
        { }

        public SelectViewModel(Int32 id,
            String nome,
            Boolean makeOpcaoVazia = true)
            : base(id,
                nome)
        {
            // The empty option goes in first, so Default and Selecionado resolve to it until
            // something else is flagged.
            if (makeOpcaoVazia)
            {
                _itens.Add(MakeOpcaoVazia());
            }
        }
        
        public SelectItemViewModel Default
        {
            get
            {
                // Falls back three times. A flagged default item wins, then the lowest-ordered
                // item, and on an empty set a new empty option that is not in the set.
                return (Itens.FirstOrDefault(i => i.SelecionadoDefault) ??
                        Itens.FirstOrDefault()) ?? MakeOpcaoVazia();
            }
        }

        public SelectItemViewModel Selecionado
        {
            get
            {
                return _itens.FirstOrDefault(i => i.EstaSelecionado) ?? Default;
            }
        }

        public override Boolean Preenchido
        {
            get
            {
                // An item with Id 0 counts as not filled, whatever its selection flag.
                return Selecionado.Id != 0;
            }
        }

        public Boolean ExistemOpcoesNaoVazias => _itens.Any(i => !i.OpcaoVazia);

        /// <summary>
        /// This is virtual and is also called from the base-chain constructor, so an override runs
        /// before the derived constructor body has set its own fields.
        /// </summary>
        public virtual SelectItemViewModel MakeOpcaoVazia()
        {
            return SelectItemViewModel.MakeOpcaoVazia();
        }

        /// <summary>
        /// Clears the flag on every item whose Id differs from the current Selecionado.
        /// </summary>
        private void RemoverSelecaoDosNaoSelecionados()
        {
            foreach (var item in ObterItensComIdDiferenteDoSelecionado())
            {
                item.EstaSelecionado = false;
            }
        }

        private IEnumerable<SelectItemViewModel> ObterItensComIdDiferenteDoSelecionado()
        {
            if (!_itens.Any())
            {
                return new SelectItemViewModel[0];
            }

            // Captured once because the query below is lazy. Reading Selecionado per item would
            // change its answer as flags are cleared during enumeration.
            var selecionado = Selecionado;
            return _itens.Where(i => i.Id != selecionado.Id);
        }

        /// <summary>
        /// A null id, or an id not in the set, selects Default. For example, id 7 with no item 7
        /// falls back.
        /// </summary>
        public void SelecionarItemOuDefault(int? id)
        {
            if (!id.HasValue)
            {
                SelecionarItem(Default);
                return;
            }
            
            if (ExisteItem(id.Value))
            {
                SelecionarItem(id.Value);
                return;
            }

            SelecionarItem(Default);
        }

        public override void SelecionarItem(int id)
        {
            // Clearing the current selection first keeps two items from both carrying the flag.
            // Selecionado may be a fresh empty option outside the set. The base then uses First,
            // so an id not in the set throws.
            Selecionado.EstaSelecionado = false;
            base.SelecionarItem(id);
        }

        public override void AdicionarItem(SelectItemViewModel item)
        {
            // Once a non-zero item is selected, an incoming item cannot bring its own selection
            // along.
            if (Preenchido)
            {
                item.EstaSelecionado = false;
            }

            base.AdicionarItem(item);
        }

        public void EsvaziarItens()
        {
            // Copies the set first, because RemoverItem changes the SortedSet and enumerating it
            // while removing would throw.
            _itens.ToList()
                .ForEach(RemoverItem);
        }
        
        public void AtualizarViewState(SelectViewState viewState)
        {
            // This also removes the empty option, so the rebuilt list holds only view-state
            // entries. It also keeps AddOrException from rejecting entries that compare equal to
            // old items.
            EsvaziarItens();

            var itens = viewState.Itens.Select((state, index) =>
                new SelectItemViewModel(state.Id, state.Texto, index, false));

            AdicionarItens(itens);

            // If the view state's selected id is not among the rebuilt items, the default is
            // selected.
            SelecionarItemOuDefault(viewState.Selecionado.Id);
        }
        
        public override void Reiniciar()
        {
            // Items reset first, then the selection returns to Default.
            base.Reiniciar();
            SelecionarItemOuDefault(null);
        }
    }
}
