/*
 * A footer adapter whose list keeps a back-to-top item last and at most one state item before it,
 * at position 0: see more, loading or error. ConfigurarEstadoDoFooter swaps that state item.
 * GetItemViewType maps the item's class to a cell constant, and OnCreateViewHolder picks the
 * matching holder, which gets the click callback. Only error items carry data to bind.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NotasFiscais.Models;
using App.Droid.Clientes.NotasFiscais.ViewHolders;

namespace App.Droid.Clientes.NotasFiscais.Adapters
{
    public class NotaFiscalFooterAdapter : RecyclerView.Adapter
    {
        private readonly Action<EIndiceAcaoNotaFiscalFooterEnum> _itemClick;
        /// <summary>
        /// Holds one or two items, and the back-to-top item is always last: each state change
        /// removes the front item only when two are present and then inserts one.
        /// </summary>
        private readonly List<NotaFiscalFooterItemBase> _itens;

        /// <summary>
        /// View type constants. Any item that is not see-more, loading or error falls back to
        /// CellVoltarAoTopo.
        /// </summary>
        private const int CellNotaFiscalVerMais = 0;
        private const int CellVoltarAoTopo = 1;
        private const int CellCarregando = 2;
        private const int CellErro = 3;

        public NotaFiscalFooterAdapter(Action<EIndiceAcaoNotaFiscalFooterEnum> itemClick)
        {
            _itemClick = itemClick;

            // The initial list is back-to-top only, so the footer starts with no state row.
            _itens = new List<NotaFiscalFooterItemBase> { new NotaFiscalFooterVoltarAoTopo() };
        }
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Only error items are bound, with their message; the other cells need no data.
            var item = _itens[position];

            switch (item)
            {
                case NotaFiscalFooterErro footerErro:
                    (holder as NotaFiscalErroFooterViewHolder)?.Atualizar(item as NotaFiscalFooterErro);
                    break;
            }
        }

        public override int GetItemViewType(int position)
        {
            var item = _itens[position];

            // Checked in order: see-more, loading, error; everything else, including the
            // back-to-top item, gets CellVoltarAoTopo.
            return item is NotaFiscalFooterVerMais
                ? CellNotaFiscalVerMais
                : item is NotaFiscalFooterCarregando
                    ? CellCarregando
                    : item is NotaFiscalFooterErro
                        ? CellErro
                        : CellVoltarAoTopo;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case CellNotaFiscalVerMais:
                    return NotaFiscalVerMaisViewHolder.Criar(parent, _itemClick);

                case CellCarregando:
                    return NotaFiscalCarregandoFooterViewHolder.Criar(parent);

                case CellErro:
                    return NotaFiscalErroFooterViewHolder.Criar(parent, _itemClick);

                // The default branch covers CellVoltarAoTopo and any unknown view type.
                default:
                    return VoltarTopoViewHolder.Criar(parent, _itemClick);
            }
        }

        public override int ItemCount => _itens.Count;

        /// <summary>
        /// Example: starting from [back-to-top], VerMaisDisponivel gives [see-more, back-to-top];
        /// Carregando then gives [loading, back-to-top]; any other unlisted state gives
        /// [back-to-top] again.
        /// </summary>
        public void ConfigurarEstadoDoFooter(ENotaFiscalFooterEstadoEnum estado)
        {
            switch (estado)
            {
                case ENotaFiscalFooterEstadoEnum.VerMaisDisponivel:
                    ExibirOpcaoVerMais();
                    break;

                case ENotaFiscalFooterEstadoEnum.Carregando:
                    ExibirEstadoDeCarregando();
                    break;
                
                case ENotaFiscalFooterEstadoEnum.SemInternet:
                    ExibirMensagemErro("Esta informação fica disponível apenas quando o seu aparelho está conectado à Internet, pois desta forma é possível exibir uma informação precisa. Por favor, verifique sua conexão e tente novamente.");
                    break;
                
                case ENotaFiscalFooterEstadoEnum.Erro:
                    ExibirMensagemErro("A busca pelas informações desta tela levou um tempo maior que o esperado ou algum erro ocorreu durante este processo. Por favor, tente acessar esta tela novamente mais tarde.");
                    break;
                
                default:
                    // A count above one means a state item sits at position 0; with only
                    // back-to-top left, nothing is removed.
                    if (_itens.Count > 1)
                    {
                        RemoverItemNaPosicaoZero();
                    }

                    break;
            }
        }

        private void ExibirMensagemErro(string mensagem)
        {
            // Guards the back-to-top item: removal happens only when a state item sits in front of
            // it.
            if (_itens.Count > 1)
            {
                RemoverItemNaPosicaoZero();
            }

            AdicionarItemNaPosicaoZero(new NotaFiscalFooterErro { Mensagem = mensagem });
        }

        private void ExibirEstadoDeCarregando()
        {
            if (_itens.Count > 1)
            {
                RemoverItemNaPosicaoZero();    
            }

            AdicionarItemNaPosicaoZero(new NotaFiscalFooterCarregando());
        }

        private void ExibirOpcaoVerMais()
        {
            if (_itens.Count > 1)
            {
                RemoverItemNaPosicaoZero();    
            }

            AdicionarItemNaPosicaoZero(new NotaFiscalFooterVerMais());
        }

        private void AdicionarItemNaPosicaoZero(NotaFiscalFooterItemBase item)
        {
            _itens.Insert(0, item);
            // Reports a single-item insertion at position 0, matching the Insert above.
            NotifyItemRangeInserted(0, 1);
        }

        private void RemoverItemNaPosicaoZero()
        {
            _itens.RemoveAt(0);
            NotifyItemRemoved(0);
        }
    }
}
