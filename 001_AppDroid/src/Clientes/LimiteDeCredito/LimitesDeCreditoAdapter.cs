/*
 * RecyclerView adapter that shows a mixed list of credit-limit rows and picks one of four layouts
 * for each item from its runtime type. GetItemViewType maps the item class to a view type, and
 * OnCreateViewHolder builds the matching holder. OnBindViewHolder then casts the item back to that
 * holder's type. Atualizar replaces the whole list and redraws everything.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.LimiteDeCredito.Models;
using App.Droid.Clientes.LimiteDeCredito.ViewHolders;
using System.Collections.Generic;

namespace App.Droid.Clientes.LimiteDeCredito
{
    public class LimitesDeCreditoAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type ids; the title is also the fallback for any item that is not one of the three
        /// listed subclasses.
        /// </summary>
        private const int CellTituloSecao = 0;
        private const int CellLimiteCreditoEmpresaFornecedora = 1;
        private const int CellLimiteCredito = 2;
        private const int CellLimiteCreditoReprovado = 3;
 
        private readonly List<LimiteCreditoItemBase> _limites;

        public LimitesDeCreditoAdapter(List<LimiteCreditoItemBase> limites)
        {
            // The list passed in is kept and then changed by Atualizar; it is not copied.
            _limites = limites;
        }

        public void Atualizar(List<LimiteCreditoItemBase> limites)
        {
            _limites.Clear();
            _limites.AddRange(limites);
            // Signals a full data change, so every visible row is rebound.
            NotifyDataSetChanged();
        }

        public override int GetItemViewType(int position)
        {
            // A plain LimiteCreditoItemBase, or any other unlisted subclass, becomes a section
            // title. A subclass of a listed type takes that type's cell, because the patterns are
            // tried in order.
            return _limites[position] switch
            {
                LimiteCreditoEmpresaFornecedoraItem => CellLimiteCreditoEmpresaFornecedora,
                LimiteCreditoItem => CellLimiteCredito,
                LimiteCreditoReprovadoItem => CellLimiteCreditoReprovado,
                _ => CellTituloSecao
            };
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return viewType switch
            {
                CellLimiteCreditoEmpresaFornecedora => LimiteCreditoEmpresaFornecedoraHolder.Criar(parent),
                CellLimiteCredito => LimiteCreditoHolder.Criar(parent),
                CellLimiteCreditoReprovado => LimiteCreditoReprovadoHolder.Criar(parent),
                _ => LimiteCreditoTituloSecaoHolder.Criar(parent),
            };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Each holder is built only for its matching view type, so each as cast receives an
            // item of the expected class. The title holder takes the base type and reads only
            // Texto.
            switch (holder)
            {
                case LimiteCreditoEmpresaFornecedoraHolder limiteCreditoEmpresaFornecedoraHolder:
                    limiteCreditoEmpresaFornecedoraHolder.Configurar(_limites[position] as LimiteCreditoEmpresaFornecedoraItem);
                    break;

                case LimiteCreditoHolder limiteCreditoHolder:
                    limiteCreditoHolder.Configurar(_limites[position] as LimiteCreditoItem);
                    break;

                case LimiteCreditoReprovadoHolder limiteCreditoReprovadoHolder:
                    limiteCreditoReprovadoHolder.Configurar(_limites[position] as LimiteCreditoReprovadoItem);
                    break;

                case LimiteCreditoTituloSecaoHolder limiteCreditoTituloSecaoHolder:
                    limiteCreditoTituloSecaoHolder.Configurar(_limites[position]);
                    break;
            }
        }

        public override int ItemCount => _limites.Count;
    }
}
