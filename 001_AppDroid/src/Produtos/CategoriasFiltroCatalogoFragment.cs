/*
 * Shows a category picker over the product catalogue, and the user walks the category tree one
 * level at a time. Apresentar builds it with the whole tree and the current choice, and it opens
 * at that choice's parent level. Each level is rebuilt into one shared list: "select all" first
 * and, at the top level only, "no category" last. A new adapter is created for every level.
 * Tapping a leaf, "select all" or "no category", or pressing the arrow at the top level, hands the
 * result to the catalogue activity and removes the fragment.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Core.Categorias;
using Fragment = AndroidX.Fragment.App.Fragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using App.Droid.Utils;

namespace App.Droid.Produtos
{
    public class CategoriasFiltroCatalogoFragment : Fragment
    {
        private readonly IEnumerable<CategoriaViewStruct> _todasAsCategorias;
        private Android.Widget.TextView _tituloCategoriaPai;
        private RecyclerView _recyclerView;
        private RecyclerView.LayoutManager _layoutManager;
        private CategoriaAdapter _adapter;
        /// <summary>
        /// The level currently listed. The "select all" sentinel stands for the top level;
        /// otherwise it is a category whose children are shown.
        /// </summary>
        private CategoriaViewStruct _categoriaSelecionadaDaTela;
        /// <summary>
        /// The category whose row is highlighted. It stays as given at construction while the user
        /// moves between levels.
        /// </summary>
        private CategoriaViewStruct _categoriaSelecionadaPeloUsuario;

        private readonly List<CategoriaViewStruct> _categoriasAdapter;
        /// <summary>
        /// Sentinel rows that SelecionarCategoria recognises; they are not part of the tree.
        /// </summary>
        private readonly CategoriaViewStruct _opcaoTodasAsCategorias;
        private readonly CategoriaViewStruct _opcaoProdutosSemCategoria;

        /// <summary>
        /// Parameterless constructor starts with an empty category tree.
        /// </summary>
        public CategoriasFiltroCatalogoFragment() : this(new List<CategoriaViewStruct>()) { }

        public CategoriasFiltroCatalogoFragment(List<CategoriaViewStruct> arvoreCompletaCategoria, CategoriaViewStruct categoriaSelecionadaPeloUsuario = null)
        {
            _todasAsCategorias = arvoreCompletaCategoria;
            _categoriasAdapter = new List<CategoriaViewStruct>();
            _opcaoTodasAsCategorias = new CategoriaViewStruct() { Nome = "Selecionar todas" };
            _opcaoProdutosSemCategoria = new CategoriaViewStruct() { Nome = "Produtos sem categoria", ID = -1 };
            ConfigurarCategoriaSelecionada(categoriaSelecionadaPeloUsuario);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // The options menu flag lets OnCreateOptionsMenu and OnOptionsItemSelected handle the
            // arrow. Retaining the instance keeps the current level and selection across
            // configuration changes.
            HasOptionsMenu = true;
            RetainInstance = true;
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
             => inflater.Inflate(Resource.Layout.categoria_filtro_widget, container, false);

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Order matters: the title view and RecyclerView must be found before the list is
            // filled and the adapter attached.
            ConfigurarRecyclerView(view);
            ConfigurarAdapterComOsDados();
            ConfigurarActionBar(view);
        }

        private void ConfigurarActionBar(View view)
        {
            var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbarWidgetCategoriaFiltro);
            var activity = (AppCompatActivity)Activity;
            activity.SetSupportActionBar(toolbar);
            activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            activity.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_fechar_cinza);
            activity.SupportActionBar.Title = string.Empty;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Removes any items the host activity added, leaving only the close arrow.
            menu.Clear();
        }

        private void ConfigurarRecyclerView(View view)
        {
            _tituloCategoriaPai = view.FindViewById<Android.Widget.TextView>(Resource.Id.textViewTituloCategoriaPai);
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewCategorias);
            _layoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
            _recyclerView.SetLayoutManager(_layoutManager);
        }

        private void ConfigurarAdapter()
        {
            // With no user choice, this is the "select all" sentinel's ID.
            _adapter = new CategoriaAdapter(_categoriasAdapter, SelecionarCategoria, _categoriaSelecionadaPeloUsuario.ID);
            _recyclerView.SetAdapter(_adapter);
        }

        private void ConfigurarCategoriaSelecionada(CategoriaViewStruct categoriaSelecionada)
        {
            _categoriaSelecionadaDaTela = _opcaoTodasAsCategorias;
            _categoriaSelecionadaPeloUsuario = _opcaoTodasAsCategorias;

            // Example: choosing Juice under Drinks highlights Juice and opens at the Drinks level.
            // A top-level choice with no parent opens at the top level.
            if (categoriaSelecionada != null)
            {
                _categoriaSelecionadaPeloUsuario = categoriaSelecionada;
                _categoriaSelecionadaDaTela = _categoriaSelecionadaPeloUsuario.CategoriaPai ?? _opcaoTodasAsCategorias;
            }
        }
        private void SelecionarCategoria(CategoriaViewStruct categoria)
        {
            // The activity receives the "no category" sentinel itself, with ID -1. "Select all"
            // hands over the level being shown, meaning its whole branch, or null at the top
            // level.
            if (categoria == _opcaoProdutosSemCategoria)
            {
                FinalizarSelecaoCategoria(FiltroCategoria.SemCategoria, categoria);
                return;
            }

            if (categoria == _opcaoTodasAsCategorias)
            {
                FinalizarSelecaoCategoria(FiltroCategoria.Todas, _categoriaSelecionadaDaTela == _opcaoTodasAsCategorias ? null : _categoriaSelecionadaDaTela);
                return;
            }

            _categoriaSelecionadaDaTela = categoria;

            // A category with children becomes the new level and the list is rebuilt. A leaf
            // finishes the selection with that category.
            if (_categoriaSelecionadaDaTela.TemFilhos)
            {
                ConfigurarAdapterComOsDados();
                return;
            }

            FinalizarSelecaoCategoria(FiltroCategoria.Todas, _categoriaSelecionadaDaTela);
            return;
        }

        private void FinalizarSelecaoCategoria(FiltroCategoria filtroCategoria,CategoriaViewStruct categoria = null)
        {
            // The host activity must be CatalogoProdutos. The category, possibly null, is handed
            // over before the fragment removes itself.
            var catalogoProdutos = (CatalogoProdutos)Activity;
            catalogoProdutos.SelecionarCategoria(categoria);
            catalogoProdutos.SupportFragmentManager.BeginTransaction().Remove(this).Commit();
        }

        public void ConfigurarAdapterComOsDados()
        {
            ConfigurarTituloCategoriaSelecionada();

            // The same list instance is cleared and refilled. For example, at the top level with
            // three root categories it holds five entries: "select all", the three categories,
            // then "no category".
            _categoriasAdapter.Clear();
            _categoriasAdapter.Insert(0, _opcaoTodasAsCategorias);

            if (_categoriaSelecionadaDaTela == _opcaoTodasAsCategorias)
            {
                _categoriasAdapter.InsertRange(1, _todasAsCategorias);
                _categoriasAdapter.Insert(_categoriasAdapter.Count, _opcaoProdutosSemCategoria);
            }
            else if (_categoriaSelecionadaDaTela != null)
            {
                // Inside a category, that category's children follow "select all". A null level
                // leaves only the "select all" row.
                _categoriasAdapter.InsertRange(1, _categoriaSelecionadaDaTela.Filhos);
            }

            // A fresh adapter replaces the old one, so the rows reflect the rebuilt list and the
            // highlighted ID.
            ConfigurarAdapter();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // At the top level the arrow closes the picker with no category. Deeper, it moves
                // up one level, or to the top when the category has no parent.
                if (_categoriaSelecionadaDaTela == _opcaoTodasAsCategorias)
                {
                    FinalizarSelecaoCategoria(FiltroCategoria.Todas);
                    return true;
                }

                _categoriaSelecionadaDaTela = _categoriaSelecionadaDaTela.CategoriaPai ?? _opcaoTodasAsCategorias;
                ConfigurarAdapterComOsDados();
            }

            // Every item is reported as handled, not just the home arrow.
            return true;
        }

        private void ConfigurarTituloCategoriaSelecionada()
        {
            _tituloCategoriaPai.Text = _categoriaSelecionadaDaTela == _opcaoTodasAsCategorias ? "Categorias" : _categoriaSelecionadaDaTela.Nome;
        }

        public static void Apresentar(List<CategoriaViewStruct> arvoreDeCategoriasCompleta, FragmentManager fragmentManager, CategoriaViewStruct categoriaSelecionada)
        {
            var categoriasFiltroCatalogoFragment = new CategoriasFiltroCatalogoFragment(arvoreDeCategoriasCompleta, categoriaSelecionada);
            var fragmentTransaction = fragmentManager.BeginTransaction();
            fragmentTransaction.SetTransition(FragmentTransaction.TransitFragmentOpen);
            // Added on top of the catalogue container rather than replacing it. The catalogue
            // stays underneath, and FinalizarSelecaoCategoria only has to remove this fragment.
            fragmentTransaction.Add(Resource.Id.fragmentContainerCatalogo, categoriasFiltroCatalogoFragment);
            fragmentTransaction.Commit();
        }
    }
}
