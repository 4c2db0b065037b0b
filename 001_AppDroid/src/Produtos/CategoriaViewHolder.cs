/*
 * Renders one category row: its name, a fixed left indent, tap handling, and a highlighted look
 * when its ID matches the user's chosen category. Configurar stores the category and callback
 * before wiring anything. The click handler reads those fields at tap time, not at bind time, so a
 * recycled row always reports the category it currently shows.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils;
using Core.Categorias;

namespace App.Droid.Produtos
{
    public class CategoriaViewHolder : RecyclerView.ViewHolder
    {
        private readonly TextView _nomeCategoria;
        private readonly ImageView _imagemSelecionada;
        private readonly RelativeLayout _categoriaLayout;

        private CategoriaViewStruct _categoria;
        private Action<CategoriaViewStruct> _selecionarCategoria;

        public CategoriaViewHolder(View itemView) : base(itemView)
        {
            _categoriaLayout = (RelativeLayout)itemView;
            _nomeCategoria = itemView.FindViewById<TextView>(Resource.Id.textViewNomeCategoria);
            _imagemSelecionada = itemView.FindViewById<ImageView>(Resource.Id.imageViewCategoriaSelecionada);
        }

        public void Configurar(CategoriaViewStruct categoria, Action<CategoriaViewStruct> selecionarCategoria, int? idCategoriaSelecionadaPeloUsuario)
        {
            _categoria = categoria;
            _selecionarCategoria = selecionarCategoria;

            ConfigurarNomeDaCategoria();
            ConfigurarIdentacao();
            ConfigurarEventos();
            ConfigurarCategoriaSelecionada(idCategoriaSelecionadaPeloUsuario);
        }

        private void ConfigurarNomeDaCategoria()
        {
            _nomeCategoria.Text = _categoria.Nome;
            _nomeCategoria.SetTypeface(null, TypefaceStyle.Normal);
        }

        private void ConfigurarIdentacao()
        {
            // The left padding is 50 raw pixels, not dp. Top, right and bottom keep the layout's
            // own values.
            _categoriaLayout.SetPadding(50, _categoriaLayout.PaddingTop, _categoriaLayout.PaddingRight, _categoriaLayout.PaddingBottom);
        }

        private void ConfigurarEventos()
        {
            // Removing before adding leaves exactly one handler attached, however many times the
            // holder is rebound.
            _categoriaLayout.Click -= RegistrarEventoSelecionarCategoria;
            _categoriaLayout.Click += RegistrarEventoSelecionarCategoria;
        }

        private void RegistrarEventoSelecionarCategoria(object sender, EventArgs e)
            => _selecionarCategoria(_categoria);

        private void ConfigurarCategoriaSelecionada(int? idCategoriaSelecionadaPeloUsuario)
        {
            // The check-mark tint is reapplied on every bind, whether or not the row is selected.
            _imagemSelecionada.SetColorFilter(Android.Graphics.Color.Black, PorterDuff.Mode.SrcIn);

            // A null ID never matches, so with no chosen category every row takes the unselected
            // style below. Each branch sets background, icon visibility and text colour, so a
            // recycled row carries nothing over from its previous category.
            if (idCategoriaSelecionadaPeloUsuario.HasValue && idCategoriaSelecionadaPeloUsuario.Value == _categoria.ID)
            {
                _categoriaLayout.SetBackgroundColor(Cores.AthensGray);
                _imagemSelecionada.Visibility = ViewStates.Visible;
                _nomeCategoria.SetTextColor(Android.Graphics.Color.Black);
                return;
            }

            _categoriaLayout.SetBackgroundColor(Cores.White);
            _imagemSelecionada.Visibility = ViewStates.Gone;
            _nomeCategoria.SetTextColor(Cores.FuscousGray);
        }
    }
}
