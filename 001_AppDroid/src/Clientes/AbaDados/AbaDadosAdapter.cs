/*
 * Shows the client data tab as a RecyclerView of mixed sections. Each BaseSecaoDadosCliente picks
 * a view type from its runtime type, and that type decides which card holder is inflated. Binding
 * then casts the item back to the concrete section that holder expects. The section list is
 * replaced in place by Atualizar, which redraws every row. The click callback goes only to the
 * situation and main-contact cards, which report an IndiceAcaoAbaDados back to the caller.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.AbaDados.Models;
using App.Droid.Clientes.AbaDados.ViewHolders;
using System;
using System.Collections.Generic;

namespace App.Droid.Clientes.AbaDados
{
    public class AbaDadosAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type ids returned by GetItemViewType and switched on in OnCreateViewHolder; the
        /// title card id 0 is also the fallback for any section type not matched.
        /// </summary>
        private const int CellTituloSecao = 0;
        private const int CellSituacao = 1;
        private const int CellInformacoesCliente = 2;
        private const int CellContatoPrincipal = 3;

        /// <summary>
        /// This is the list instance passed in by the caller; Atualizar clears and refills this
        /// same instance rather than replacing the reference.
        /// </summary>
        private readonly List<BaseSecaoDadosCliente> _secoes;
        private readonly Action<IndiceAcaoAbaDados> _itemClick;

        public AbaDadosAdapter(List<BaseSecaoDadosCliente> secoes, Action<IndiceAcaoAbaDados> itemClick)
        {
            _secoes = secoes;
            _itemClick = itemClick;
        }

        /// <summary>
        /// Swaps the whole content and asks for a full rebind; no per-item change notifications are
        /// raised, so every visible row is rebound.
        /// </summary>
        public void Atualizar(List<BaseSecaoDadosCliente> secoes)
        {
            _secoes.Clear();
            _secoes.AddRange(secoes);

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Chooses the layout by pattern-matching the section's concrete type. For example, a
        /// SecaoContatoPrincipal at any position yields 3, while any section type not listed yields
        /// CellTituloSecao.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var secao = _secoes[position];

            return secao switch
            {
                SecaoSituacao => CellSituacao,
                SecaoInformacoesCliente => CellInformacoesCliente,
                SecaoContatoPrincipal => CellContatoPrincipal,
                _ => CellTituloSecao,
            };
        }

        /// <summary>
        /// Builds a holder for an id returned by GetItemViewType; unknown ids fall back to the
        /// title card, mirroring the fallback there. The information and title cards are created
        /// without the click callback, so only situation and contact cards can report actions.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder retorno;

            switch (viewType)
            {
                case CellSituacao:
                    retorno = CardSituacaoHolder.Criar(parent, _itemClick);
                    break;
                case CellInformacoesCliente:
                    retorno = CardInformacoesClienteHolder.Criar(parent);
                    break;
                case CellContatoPrincipal:
                    retorno = CardContatoPrincipalHolder.Criar(parent, _itemClick);
                    break;
                default:
                    retorno = CardTituloSecaoHolder.Criar(parent);
                    break;
            }

            return retorno;
        }

        /// <summary>
        /// Dispatches on the holder's type rather than the view type, then passes the section at
        /// this position cast to the type that holder expects. The title holder receives the base
        /// section uncast, and a holder of any other type is left unbound.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            switch (holder)
            {
                case CardSituacaoHolder cardSituacao:
                    cardSituacao.Configurar(_secoes[position] as SecaoSituacao);
                    break;
                case CardInformacoesClienteHolder cardInformacoesCliente:
                    cardInformacoesCliente.Configurar(_secoes[position] as SecaoInformacoesCliente);
                    break;
                case CardContatoPrincipalHolder cardContatoPrincipal:
                    cardContatoPrincipal.Configurar(_secoes[position] as SecaoContatoPrincipal);
                    break;
                case CardTituloSecaoHolder cardTituloSecaoHolder:
                    cardTituloSecaoHolder.Configurar(_secoes[position]);
                    break;
            }
        }

        /// <summary>
        /// 0 until Atualizar first supplies sections, since the fragment creates the adapter with
        /// an empty list.
        /// </summary>
        public override int ItemCount => _secoes.Count;
    }
}
