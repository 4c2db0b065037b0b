/*
 * A RecyclerView adapter that shows a list of NotaFiscalModel rows. Atualizar replaces the list
 * and redraws every row. Each holder that is created receives the three action callbacks passed to
 * the constructor.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NotasFiscais.ViewHolders;
using Core.Clientes.NotasFiscais;

namespace App.Droid.Clientes.NotasFiscais.Adapters
{
    public class NotaFiscalAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Adapter-owned list: Atualizar copies the given items in, so the caller's list itself is
        /// not kept.
        /// </summary>
        private List<NotaFiscalModel> _notasFiscais = new List<NotaFiscalModel>();
        private readonly Action<NotaFiscalModel> _visualizarPdf;
        private readonly Action<string> _copiarLinkPdf;
        private readonly Action<int> _abrirPedido;

        public NotaFiscalAdapter(Action<NotaFiscalModel> visualizarPdf,
            Action<string> copiarLinkPdf,
            Action<int> abrirPedido)
        {
            _visualizarPdf = visualizarPdf;
            _copiarLinkPdf = copiarLinkPdf;
            _abrirPedido = abrirPedido;
        }

        public void Atualizar(List<NotaFiscalModel> notasFiscais)
        {
            _notasFiscais.Clear();
            _notasFiscais.AddRange(notasFiscais);

            // No per-item diff is made, so every row is rebound after an update.
            NotifyDataSetChanged();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // OnCreateViewHolder only produces NotaFiscalViewHolder instances, so the cast below
            // matches the holder.
            var notaFiscal = _notasFiscais[position];
            
            (holder as NotaFiscalViewHolder).PreencherDados(notaFiscal);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return NotaFiscalViewHolder.Criar(parent, _visualizarPdf, _copiarLinkPdf, _abrirPedido);
        }

        public override int ItemCount => _notasFiscais.Count;
    }
}
