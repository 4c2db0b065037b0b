/*
 * Binds a flat list of categories to rows inflated from the category filter item layout. Every row
 * gets the same selection callback and the ID of the category the user chose, so the matching row
 * can highlight itself.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Core.Categorias;

namespace App.Droid.Produtos
{
    public class CategoriaAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Kept by reference, not copied: the filter fragment clears and refills this same list
        /// before building each new adapter, and ItemCount reads its current size.
        /// </summary>
        private readonly List<CategoriaViewStruct> _categorias;
        private readonly int? _idCategoriaSelecionadaPeloUsuario;
        private event Action<CategoriaViewStruct> SelecionarCategoria;

        public CategoriaAdapter(List<CategoriaViewStruct> categorias, Action<CategoriaViewStruct> selecionarCategoria, int? idCategoriaSelecionadaPeloUsuario)
        {
            _categorias = categorias;
            SelecionarCategoria = selecionarCategoria;
            _idCategoriaSelecionadaPeloUsuario = idCategoriaSelecionadaPeloUsuario;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) => ((CategoriaViewHolder)holder).Configurar(_categorias[position], SelecionarCategoria, _idCategoriaSelecionadaPeloUsuario);
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new CategoriaViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.categoria_filtro_item_widget, parent, false));
        public override int ItemCount => _categorias.Count;
    }
}
