/*
 * Holds the views of one product listing row. They are looked up once in the constructor and
 * exposed as public fields, so binding code can fill them directly. Each holder also gets its own
 * cancellation source.
 */
using System.Threading;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Core.Produtos;
using Android.Content;

namespace App.Droid.Produtos.ViewHolders
{
    public class ListagemDeProdutoViewHolder : RecyclerView.ViewHolder
    {

        public View ItemView;

        public TextView Nome;
        public TextView Codigo;
        public TextView Preco;
        public TextView Unidade;
        public TextView Estoque;
        public TextView OpcoesGradeV3;

        public LinearLayout ImagemLayout;
        public ImageView Imagem;

        /// <summary>
        /// Created once per holder in the constructor; this class does not cancel or replace it.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource;

        public ListagemDeProdutoViewHolder(View itemView) : base(itemView)
        {
            ItemView = itemView;
            Nome = itemView.FindViewById<TextView>(Resource.Id.textViewNomeProduto);
            Codigo = itemView.FindViewById<TextView>(Resource.Id.textViewCodigoDoProduto);
            Preco = itemView.FindViewById<TextView>(Resource.Id.textViewPrecoProduto);
            ImagemLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayoutListagemImagem);
            Imagem = itemView.FindViewById<ImageView>(Resource.Id.imagemProduto);
            Unidade = itemView.FindViewById<TextView>(Resource.Id.textViewUnidadeDaVenda);
            Estoque = itemView.FindViewById<TextView>(Resource.Id.textViewEstoqueProduto);
            OpcoesGradeV3 = itemView.FindViewById<TextView>(Resource.Id.textViewOpcoesProduto);
            CancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// True gives a transparent background; false applies the border drawable. Either way the
        /// call fully sets the background, so a recycled row keeps nothing from its previous
        /// product.
        /// </summary>
        public void ConfigurarImageView(bool removeBackground)
        {
            if (removeBackground)
            {
                Imagem.SetBackgroundResource(Android.Resource.Color.Transparent); 
                return;
            }

            Imagem.SetBackgroundResource(Resource.Drawable.border_image_view);
        }
    }
}
