/*
 * Controls the suggestion indicator on a product cell in the catalog or in the item edit screen.
 * It animates in when a product has discount suggestions, hides when it has none, and turns the
 * value panel into a button that opens the suggestions screen. Suggestions either arrive with
 * NotificarItemSugerivel or, in on-demand mode, are loaded when the panel is tapped. A static set
 * of product ids shared by all instances records which products have already animated, so a reused
 * cell shows the static visible state instead of replaying. In listing mode the class does no
 * animation itself and hands start and end to Listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Droid.Pedidos.EdicaoItemPedidoPacote;
using App.Droid.Produtos;
using App.Droid.Utils;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Core.Infraestrutura;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Factories;
using Core.PoliticasComerciais.Gateway;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaSugestoesIconeCatalogo
    {
        /// <summary>
        /// Animation durations in milliseconds: each fade lasts Duracao, and Pausa is the hold
        /// between fading in and fading out.
        /// </summary>
        private const int Duracao = 300;
        private const int Pausa = 700;
        private int _produtoId;

        /// <summary>
        /// Shared by every instance, so a product animated in one cell counts as animated in any
        /// cell that later shows it.
        /// </summary>
        private static readonly HashSet<int> _idsProdutosJaAnimados = new HashSet<int>();

        private readonly AppCompatActivity _activity;
        private readonly ViewGroup _degrade;
        private readonly ViewGroup _valorRoot;
        private readonly ImageView _iconeImageView;
        private readonly ViewGroup _icone;
        private readonly bool _deveCarregarSugestoesDeDescontosSobDemanda;
        private readonly bool _estaExibindoListagem;
        /// <summary>
        /// Used only in listing mode: OnStart is called when a product appears, and OnEnd when the
        /// views are reset.
        /// </summary>
        public IControleDeAnimacoes Listener;
        private bool _possuiSugestoes = false;
        public bool DesativarBotaoQuantidadeSugerivel { private get; set; }
        /// <summary>
        /// In on-demand mode _sugestoes is filled only on tap, so the flag set by the Notificar
        /// methods decides; otherwise the current list decides.
        /// </summary>
        public bool NaoPossuiSugestoes
        {
            get
            {
                if (_deveCarregarSugestoesDeDescontosSobDemanda)
                {
                    return !_possuiSugestoes;
                }
                return !_sugestoes.Any();
            }
        }
        IEnumerable<RegraAvaliada> _sugestoes = new List<RegraAvaliada>();

        private PoliticaSugestoesIconeCatalogo(
            AppCompatActivity activity,
            View root,
            ViewGroup valorRoot,
            bool estaExibindoListagem = false,
            bool deveCarregarSugestoesDeDescontosSobDemanda = false)
        {
            _estaExibindoListagem = estaExibindoListagem;
            _activity = activity;
            _valorRoot = valorRoot;
            // In listing mode the value panel itself acts as the gradient, and _icone stays null;
            // code that uses _icone checks for null.
            _degrade = estaExibindoListagem ? valorRoot : root.FindViewById<ViewGroup>(Resource.Id.sugestao);
            if (!estaExibindoListagem)
                _icone = root.FindViewById<ViewGroup>(Resource.Id.sugestaoIcone);
            _iconeImageView = root.FindViewById<ImageView>(Resource.Id.iconePoliticaImageView);
            _deveCarregarSugestoesDeDescontosSobDemanda = deveCarregarSugestoesDeDescontosSobDemanda;
            InicializarViews();
            // The click handler is attached once, but the panel stays unclickable until a product
            // is marked as suggestible.
            _valorRoot.Click += (object sender, EventArgs e) => { ApresentarPoliticaSugestoesActivity(); };
            _valorRoot.Clickable = false;
        }

        private static PoliticaSugestoesIconeCatalogo MakeFromCatalogo(CatalogoProdutos activity, View root, ViewGroup valorRoot, bool deveCarregarSugestoesDeDescontosSobDemanda, bool deveExibirNovoCatalogo) =>
            new PoliticaSugestoesIconeCatalogo(activity, root, valorRoot, deveExibirNovoCatalogo, deveCarregarSugestoesDeDescontosSobDemanda);

        /// <summary>
        /// The new catalog uses the whole cell as root; the old one uses the sugestaoCatalogo frame
        /// inside it.
        /// </summary>
        public static PoliticaSugestoesIconeCatalogo MakeFromCatalogoViewHolder(CatalogoProdutos activity, View view, bool deveCarregarSugestoesDeDescontosSobDemanda, bool deveExibirNovoCatalogo) =>
            MakeFromCatalogo(
                activity,
                deveExibirNovoCatalogo
                    ? view
                    : view.FindViewById<FrameLayout>(Resource.Id.sugestaoCatalogo),
                view.FindViewById<ViewGroup>(Resource.Id.contentCellOffCatalog),
                deveCarregarSugestoesDeDescontosSobDemanda,
                deveExibirNovoCatalogo);

        public static PoliticaSugestoesIconeCatalogo MakeFromEdicaoItemPedido(EdicaoItemPedido activity)
        {
            return new PoliticaSugestoesIconeCatalogo(
                activity: activity,
                root: activity.FindViewById<FrameLayout>(Resource.Id.sugestaoCatalogo),
                valorRoot: activity.FindViewById<ViewGroup>(Resource.Id.contentCellOffCatalog),
                estaExibindoListagem: false,
                deveCarregarSugestoesDeDescontosSobDemanda: activity._deveCarregarSugestoesDeDescontosSobDemanda);
        }

        private void ApresentarPoliticaSugestoesActivity()
        {
            // The host activity runs AbrirPoliticaSugestoesAsync with ApresentarPoliticaSugestoes
            // as the callback; for other activity types a tap does nothing.
            if (_activity is CatalogoProdutos catalogoProdutos)
            {
                TaskExceptions.TentarExecutar(catalogoProdutos.AbrirPoliticaSugestoesAsync(ApresentarPoliticaSugestoes));
                return;
            }

            if (_activity is EdicaoItemPedido activityDeEdicaoItemPedido)
            {
                TaskExceptions.TentarExecutar(activityDeEdicaoItemPedido.AbrirPoliticaSugestoesAsync(ApresentarPoliticaSugestoes));
                return;
            }
        }

        private void ApresentarPoliticaSugestoes()
        {
            // In on-demand mode the suggestions are computed at tap time from the order and item;
            // in the catalog the item is the added item for _produtoId, or null if none was added.
            if (_deveCarregarSugestoesDeDescontosSobDemanda && _possuiSugestoes)
            {
                Core.Pedidos.IPedido pedido = null;
                Core.Pedidos.IItemPedido itemDoPedido = null;

                if (_activity is EdicaoItemPedido activityDeEdicaoItemPedido)
                {
                    pedido = activityDeEdicaoItemPedido._itemPedido.Pedido;
                    itemDoPedido = activityDeEdicaoItemPedido._itemPedido;
                }
                else if (_activity is CatalogoProdutos catalogoProdutos)
                {
                    pedido = catalogoProdutos._controller.GetPedido();
                    itemDoPedido = catalogoProdutos._controller
                        .BuscarItensAdicionados()
                        .FirstOrDefault(x => x.ItemPedido.ProdutoID == _produtoId)?.ItemPedido;
                }

                _sugestoes = ObterSugestoesDePoliticaFactory
                    .Make(new PoliticaDeDescontosGatewaySQLite())
                    .Executar(pedido, itemDoPedido);
            }
            // Outside on-demand loading this uses the list passed last, which is empty after
            // NotificarItemNaoSugerivel.
            var viewModels = PoliticaViewModelFactory.MakeFromRegrasAvaliadasParaSugestoes(_sugestoes);

            if (DesativarBotaoQuantidadeSugerivel)
                viewModels.DesativarBotaoQuantidadeSugerivel();

            PoliticaSugestoesActivity.Apresentar(_activity, _produtoId, viewModels);
        }

        /// <summary>
        /// Both notifications empty the shared set, so each product animates once again in a new
        /// catalog session.
        /// </summary>
        public static void NotificarCatalogoIniciado()
        {
            _idsProdutosJaAnimados.Clear();
        }

        public static void NotificarCatalogoFinalizado()
        {
            _idsProdutosJaAnimados.Clear();
        }

        /// <summary>
        /// This overload leaves _possuiSugestoes unchanged, because in this mode NaoPossuiSugestoes
        /// reads the list instead.
        /// </summary>
        public void NotificarItemSugerivel(int produtoId, IEnumerable<RegraAvaliada> sugestoes)
        {
            Aparecer(produtoId);
            _sugestoes = sugestoes;
            _valorRoot.Clickable = true;
        }

        public void NotificarItemSugerivel(int produtoId)
        {
            _possuiSugestoes = true;
            Aparecer(produtoId);
            _valorRoot.Clickable = true;
        }

        public void NotificarItemNaoSugerivel(int produtoId)
        {
            _possuiSugestoes = false;
            _produtoId = produtoId;
            // The id is removed from the set, so the product animates again if it later becomes
            // suggestible.
            _idsProdutosJaAnimados.Remove(_produtoId);
            _sugestoes = new List<RegraAvaliada>();
            Desaparecer();
            _valorRoot.Clickable = false;
        }

        private void InicializarViews()
        {
            // Runs on the UI thread. Outside listing mode it hides the gradient and icon; in
            // listing mode the reset is left to Listener.OnEnd.
            _activity.RunOnUiThread(() =>
            {
                if (!_estaExibindoListagem)
                {
                    _degrade.ExibirView(false);

                    if (_icone == null)
                        return;

                    _icone.ExibirView(false);

                    return;
                }

                Listener?.OnEnd(_valorRoot, _iconeImageView);
            });
        }

        private void Aparecer(int produtoId)
        {
            _produtoId = produtoId;

            // An already animated product goes straight to its final visible state, without
            // replaying the fades.
            if (JaFoiAnimado(produtoId))
            {
                EstabilizarModoVisivelEstatico();
                return;
            }

            // Resets the views first, so a new animation starts from the hidden state.
            InicializarViews();

            if (_estaExibindoListagem)
                Listener?.OnStart(_valorRoot, _iconeImageView);

            if (!_estaExibindoListagem)
            {
                IniciarAnimacaoDaSugestao();
                IniciarAnimacaoDoPainelValor();
            }
            // The id is recorded after the animation starts, so later appearances of this product
            // take the static path.
            _idsProdutosJaAnimados.Add(produtoId);
        }

        private void Desaparecer()
        {
            InicializarViews();
        }

        private void EstabilizarModoVisivelEstatico()
        {
            // Each view is changed only when it has no animation or its animation has ended, so a
            // running fade is not cut short. The gradient ends hidden, and the panel and icon end
            // visible.
            if (_degrade.Animation?.HasEnded ?? true)
                _degrade.ExibirView(false);

            if (_valorRoot.Animation?.HasEnded ?? true)
                _valorRoot.Visibility = ViewStates.Visible;

            if (_iconeImageView.Animation?.HasEnded ?? true)
            {
                _iconeImageView.Visibility = ViewStates.Visible;

                if (_icone == null)
                    return;

                _icone.ExibirView(true);
            }
            return;
        }

        private static bool JaFoiAnimado(int produtoId) => _idsProdutosJaAnimados.Contains(produtoId);

        private void IniciarAnimacaoDaSugestao()
        {
            // Timeline, as an example: the fade-in runs from 0 to 300 ms; the fade-out's
            // StartOffset is 300 + 700, so it runs from 1000 to 1300 ms.
            var fadeIn = new AlphaAnimation(0, 1)
            {
                Interpolator = new AccelerateInterpolator(),
                Duration = Duracao,
                FillAfter = true,
                FillBefore = true
            };

            var fadeOut = new AlphaAnimation(1, 0);
            fadeIn.Interpolator = new DecelerateInterpolator();
            fadeOut.Duration = Duracao;
            fadeOut.StartOffset = fadeIn.ComputeDurationHint() + Pausa;
            fadeOut.FillAfter = true;
            fadeOut.FillBefore = true;

            var animation = new AnimationSet(true){ FillAfter = true };
            animation.AddAnimation(fadeIn);
            animation.AddAnimation(fadeOut);
            // When the set ends, the gradient is hidden and its animation cleared, so
            // EstabilizarModoVisivelEstatico later treats it as idle.
            animation.AnimationEnd += (sender, args) =>
            {
                _degrade.ExibirView(false);
                _degrade.ClearAnimation();
            };

            _degrade.ExibirView(true);
            _degrade.StartAnimation(animation);

            if (_icone != null)
                _icone.ExibirView(true);

            // The icon gets only the fade-in, which fills after, so it stays visible after the
            // gradient fades out.
            _iconeImageView.StartAnimation(fadeIn);
        }

        private void IniciarAnimacaoDoPainelValor()
        {
            // The panel dims to 10% opacity from 0 to 300 ms. The fade-in starts when that ends
            // and has a 700 ms offset, so it runs from 1000 to 1300 ms, matching the gradient's
            // fade-out.
            Animation fadeOut = new AlphaAnimation(1, .1f);
            fadeOut.Interpolator = new AccelerateInterpolator();
            fadeOut.Duration = Duracao;
            fadeOut.FillAfter = true;

            Animation fadeIn = new AlphaAnimation(.1f, 1);
            fadeIn.Interpolator = new DecelerateInterpolator();
            fadeIn.Duration = Duracao;
            fadeIn.StartOffset = Pausa;
            fadeIn.FillAfter = true;

            fadeOut.AnimationEnd += (sender, args) => _valorRoot.StartAnimation(fadeIn);
            _valorRoot.StartAnimation(fadeOut);
        }
    }
}
