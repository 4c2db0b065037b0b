/*
 * Wraps a base catalog adapter in section headers and adds an onboarding help icon to the headers.
 * Each header bind shows the icon only on the header at position 0 and hooks an onboarding dialog,
 * built from the context and the catalog controller, onto that icon.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Extensions;
using App.Droid.Utils;
using App.Droid.Utils.UI;
using Core.CasasDecimais;
using Core.Empresas;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.TabelaPrecoZerada;
using Core.Produtos;
using Core.Produtos.Imagens;

namespace App.Droid.Produtos
{
    public class CatalogoProdutosComOnboardingAdapter : SectionedGridRecyclerViewAdapter
    {
        private readonly CatalogoProdutosController _controller;
        private readonly Context _context;
        
        public CatalogoProdutosComOnboardingAdapter(Context context, CatalogoProdutosController controller,
            RecyclerView recyclerView, RecyclerView.Adapter baseAdapter, int layoutItemSectionHeader,
            int iconeSection) : base(context, layoutItemSectionHeader, recyclerView, baseAdapter, iconeSection)
        {
            _controller = controller;
            _context = context;
        }

        public override void OnBindSectionHeader(SectionViewHolder viewHolder, Section section, int position)
        {
            base.OnBindSectionHeader(viewHolder, section, position);
            
            // Each header layout is expected to contain this icon; a missing view would fail on
            // the next line.
            var ivHelpVenda360 = viewHolder.Root.FindViewById<ImageView>(Resource.Id.iv_help_venda360);
            ivHelpVenda360.Visibility = position == 0 ? ViewStates.Visible : ViewStates.Gone;
            
            // A new dialog is built and attached on every header bind, including headers where the
            // icon is hidden.
            var dialog = new DialogOnBoardingVenda360(_context, _controller);
            dialog.ConfigurarDialogDeOnBoarding(ivHelpVenda360);
        }
    }
}
