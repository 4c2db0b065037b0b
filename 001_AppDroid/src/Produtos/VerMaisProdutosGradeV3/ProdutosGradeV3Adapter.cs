/*
 * Feeds a RecyclerView with a header row showing how many options exist, followed by one row per
 * product. Position 0 is always the header, so product rows are offset by one. With three
 * products, ItemCount is 4 and position 2 binds _produtos[1].
 */
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Core.Produtos;
using Core.TabelasDePreco;
using JetBrains.Annotations;

namespace App.Droid.Produtos.VerMaisProdutosGradeV3
{
    public class ProdutosGradeV3Adapter : RecyclerView.Adapter
    {
        private readonly List<Produto> _produtos;
        private readonly bool _controlaEstoque;
        private readonly List<ITabelaPreco> _tabelaPrecos;
        private const int PrimeiroItemViewType = 0;
        private const int ProdutosViewType = 1;
        /// <summary>
        /// One dictionary shared by every product holder for the adapter's lifetime, passed in on
        /// each bind.
        /// </summary>
        private readonly Dictionary<int, bool> _detalhesVisiveis = new Dictionary<int, bool>();

        public ProdutosGradeV3Adapter(List<Produto> produtos, bool controlaEstoque, List<ITabelaPreco> tabelaPrecos)
        {
            _produtos = produtos;
            _controlaEstoque = controlaEstoque;
            _tabelaPrecos = tabelaPrecos;
        }

        /// <summary>
        /// Being async void, this returns to RecyclerView at the first await, before AtualizarDados
        /// finishes. The header is skipped here because its text is set when its holder is created.
        /// </summary>
        public override async void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (position == 0) return;
            if (!(holder is ProdutosGradeV3ViewHolder viewHolder)) return;

            await viewHolder.AtualizarDados(_produtos[position - 1], _detalhesVisiveis);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == PrimeiroItemViewType)
            {
                return new PrimeiroItemViewHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.produtos_gradev3_primeiro_item_layout, parent, false), _produtos.Count);
            }

            return new ProdutosGradeV3ViewHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.produtos_gradev3_widget, parent, false), _controlaEstoque, _tabelaPrecos);
        }

        public override int GetItemViewType(int position)
        {
            return position == 0 ? PrimeiroItemViewType : ProdutosViewType;
        }

        /// <summary>
        /// A null product list still yields one item, the header.
        /// </summary>
        public override int ItemCount => (_produtos?.Count ?? 0) + 1;

        private class PrimeiroItemViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// The count is captured when the holder is created; later binds never refresh it.
            /// </summary>
            public PrimeiroItemViewHolder([NotNull] View itemView, int produtosCount) : base(itemView)
            {
                var txtQuantidadeOpcoes = itemView.FindViewById<TextView>(Resource.Id.textViewQuantidadeOpcoes);
                txtQuantidadeOpcoes.Text = $"{produtosCount} opções";
            }
        }
    }
}
