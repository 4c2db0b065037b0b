/*
 * Attaches an introductory pop-up to a button. Its icon, title, artwork and message depend on the
 * catalogue tab selected when the button is configured. Each tap inflates a fresh onboarding
 * layout and builds a new CustomDialog, so no view or dialog is kept between taps.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using App.Droid.Utils;
using Core.Produtos;
using System;

namespace App.Droid.Produtos
{
    public class DialogOnBoardingVenda360
    {
        private readonly Context _context;
        private readonly CatalogoProdutosController _catalogoProdutosController;

        public DialogOnBoardingVenda360(Context context, CatalogoProdutosController catalogoProdutosController)
        {
            _context = context;
            _catalogoProdutosController = catalogoProdutosController;
        }

        /// <summary>
        /// Only registers a click handler; nothing is inflated until the view is tapped. Calling it
        /// twice on the same view attaches two handlers, and ConfigurarDialogDeOnBoarding checks
        /// for existing listeners first to avoid this.
        /// </summary>
        public void CriarDialogDeOnBoarding(View view, int idDoIcone, string tituloDoModal, int idDaImagem, string textoDoModal)
        {
            view.Click += delegate
            {
                View onBoardingView = ((LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.venda_360_onboarding, null);
                var fecharModal = onBoardingView.FindViewById<ImageView>(Resource.Id.imageViewIconeOnBoardingFechar);
                var titulo = onBoardingView.FindViewById<TextView>(Resource.Id.textViewTitulo);
                var iconeDoModal = onBoardingView.FindViewById<ImageView>(Resource.Id.layoutImagemOnBoarding);
                var textoDoModalDeBoasVindas = onBoardingView.FindViewById<TextView>(Resource.Id.textViewMensagemDesejoDeBoasVindas);
                var botaoFechar = onBoardingView.FindViewById<TextView>(Resource.Id.textViewBotaoFecharOnBoarding);

                var imagemIcone = ResourcesCompat.GetDrawable(_context.Resources, idDoIcone, null);
                // The icon drawable is tinted purple before being placed in the fecharModal image
                // view.
                imagemIcone.SetColorFilter(new PorterDuffColorFilter(Cores.PeltaroRoxo800, PorterDuff.Mode.SrcIn));
                fecharModal.SetImageDrawable(imagemIcone);

                titulo.Text = tituloDoModal;
                iconeDoModal.SetImageDrawable(ResourcesCompat.GetDrawable(_context.Resources, idDaImagem, null));
                textoDoModalDeBoasVindas.Text = textoDoModal;

                var dialog = new CustomDialog(_context, onBoardingView);
                // This cancels the dialog created in the same tap.
                botaoFechar.Click += (sender, e) => dialog.Cancel();
                dialog.Show();
            };
        }

        public void ConfigurarDialogDeOnBoarding(View botaoParaAbrirODialog)
        {
            // A button that already has any click listener is left alone. Its content is therefore
            // fixed by the tab selected on the first successful call, and later tab changes do not
            // alter it.
            if (botaoParaAbrirODialog.HasOnClickListeners)
                return;

            // Only the replenishment, promotions and highlights tabs get a dialog. For any other
            // tab no listener is attached, so a later call can still attach one.
            switch (_catalogoProdutosController.AbaSelecionada)
            {
                case TipoDaAbaSelecionadaCatalogo.Reposicao:
                    CriarDialogDeOnBoarding(botaoParaAbrirODialog, Resource.Drawable.ic_historico_de_reposicao, "REPOSIÇÕES", Resource.Drawable.arte_modal_inteligencia_reposicao, _context.Resources.GetString(Resource.String.mensagem_apresentacao_venda_360_reposicoes));
                    break;
                case TipoDaAbaSelecionadaCatalogo.Promocoes:
                    CriarDialogDeOnBoarding(botaoParaAbrirODialog, Resource.Drawable.ic_promocoes, "PROMOÇÕES", Resource.Drawable.arte_modal_promocoes, _context.Resources.GetString(Resource.String.mensagem_apresentacao_venda_360_promocoes));
                    break;
                case TipoDaAbaSelecionadaCatalogo.Destaques:
                    CriarDialogDeOnBoarding(botaoParaAbrirODialog, Resource.Drawable.ic_star, "DESTAQUES", Resource.Drawable.arte_modal_produtos_destaque, _context.Resources.GetString(Resource.String.mensagem_apresentacao_venda_360_destaques));
                    break;
            }
        }
    }
}
