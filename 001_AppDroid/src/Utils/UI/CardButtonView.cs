/*
 * Drives a MaterialCardView that has an icon and a text, using a CardButtonAndroidViewModel and
 * its ViewModelCore. AoIniciar pushes the current state into the views and then subscribes to the
 * seven change events, and AoFinalizar removes those subscriptions. ViewModel must be set before
 * either is called. Card clicks are forwarded to AoClicar.
 */
#nullable enable
using System;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Card;
using Activity = Android.App.Activity;

namespace App.Droid.Utils.UI
{
    public class CardButtonView
    {
        private CardButtonAndroidViewModel? _viewModel;

        public static int LayoutId => Resource.Layout.utils_card_botao;

        public static int CorDoIconePadrao => Android.Resource.Color.Black;

        public static int CorDoTextoPadrao => Android.Resource.Color.Black;

        public AppCompatImageView Icone { get; }

        public AppCompatTextView Texto { get; }

        public MaterialCardView Root { get; }

        public CardButtonAndroidViewModel? ViewModel
        {
            get => _viewModel;
            set => _viewModel = value!;
        }

        /// <summary>
        /// Invoked on each card click while set. The click handler is attached once in the
        /// constructor, so replacing AoClicar takes effect immediately.
        /// </summary>
        public Action? AoClicar;

        private CardButtonView(MaterialCardView root)
        {
            Root = root;
            Root.Click += (_, eventArgs) => AoClicar?.Invoke();

            Texto = Root.FindViewById<AppCompatTextView>(Resource.Id.utils_card_botao_texto);

            Icone = Root.FindViewById<AppCompatImageView>(Resource.Id.utils_card_botao_icone);

            RippleDrawableService.AtribuirRippleEffect(Root);

            // Saved so AoAtualizarEstaSelecionado can restore the layout's original elevation
            // after deselection.
            _cardElevation = Root.CardElevation;
        }

        private readonly float _cardElevation;
        public void AoIniciar()
        {
            // Unsubscribing first means a second AoIniciar call leaves each handler attached once
            // rather than twice. Removing a handler that was never added does nothing.
            AoFinalizar();

            // Current values are applied before subscribing, so the card matches the view model
            // even if no event fires afterward.
            AoAtualizarEhClicavel(ViewModel!.ViewModelCore.EhClicavel);

            AoAtualizarIcone(ViewModel!.Icone);

            AoAtualizarCorDoIcone(ViewModel!.CorDoIcone);

            AoAtualizarEstaSelecionado(ViewModel!.ViewModelCore.EstaSelecionado);

            AoAtualizarTexto(ViewModel!.ViewModelCore.Texto);

            AoAtualizarCorDoTexto(ViewModel!.CorDoTexto);

            AoAtualizarEhVisivel(ViewModel!.ViewModelCore.EhVisivel);

            ViewModel.ViewModelCore.EhClicavelAtualizado += AoAtualizarEhClicavel;

            ViewModel.IconeAtualizado += AoAtualizarIcone;

            ViewModel.CorDoIconeAtualizada += AoAtualizarCorDoIcone;

            ViewModel.ViewModelCore.EstaSelecionadoAtualizado += AoAtualizarEstaSelecionado;

            ViewModel.ViewModelCore.TextoAtualizado += AoAtualizarTexto;

            ViewModel.CorDoTextoAtualizada += AoAtualizarCorDoTexto;

            ViewModel.ViewModelCore.EhVisivelAtualizado += AoAtualizarEhVisivel;
        }

        public void AoFinalizar()
        {
            ViewModel!.ViewModelCore.EhClicavelAtualizado -= AoAtualizarEhClicavel;

            ViewModel.IconeAtualizado -= AoAtualizarIcone;

            ViewModel.CorDoIconeAtualizada -= AoAtualizarCorDoIcone;

            ViewModel.ViewModelCore.EstaSelecionadoAtualizado -= AoAtualizarEstaSelecionado;

            ViewModel.ViewModelCore.TextoAtualizado -= AoAtualizarTexto;

            ViewModel.CorDoTextoAtualizada -= AoAtualizarCorDoTexto;

            ViewModel.ViewModelCore.EhVisivelAtualizado -= AoAtualizarEhVisivel;
        }

        private void AoAtualizarEhClicavel(bool ehClicavel)
        {
            Root.Clickable = ehClicavel;
        }

        private void AoAtualizarIcone(int icone)
        {
            // A resource id of 0 means not set, and the previous image is kept.
            if (icone == 0)
            {
                return;
            }

            Icone.SetImageResource(icone);
        }

        private void AoAtualizarCorDoIcone(int corDoIcone)
        {
            if (corDoIcone == 0)
            {
                return;
            }

            Icone.SupportImageTintList = ColorService.ObterColorStateList(Icone.Context, corDoIcone);
        }

        private void AoAtualizarEstaSelecionado(bool estaSelecionado)
        {
            // Selected cards lie flat with elevation 0. Unselected ones return to the elevation
            // read at construction; for example, a card built with 4 goes back to 4.
            Root.CardElevation = estaSelecionado ? 0 : _cardElevation;
        }

        private void AoAtualizarTexto(string? texto)
        {
            Texto!.Text = texto;
        }

        private void AoAtualizarCorDoTexto(int corDoTexto)
        {
            // A value of 0 leaves the current text color untouched.
            if (corDoTexto == 0)
            {
                return;
            }

            var cor = ColorService.ObterColorStateList(Root.Context, corDoTexto);

            Texto.SetTextColor(cor);
        }

        private void AoAtualizarEhVisivel(bool ehVisivel)
        {
            // Uses Gone, not Invisible, so a hidden card takes no layout space.
            Root.Visibility = ehVisivel ? ViewStates.Visible : ViewStates.Gone;
        }

        public static CardButtonView MakeFromActivity(AppCompatActivity activity, int viewId)
        {
            // Looks the card up by id in the activity's layout and wraps it. The id must point to
            // a MaterialCardView that contains the utils_card_botao text and icon views.
            return Bind(activity.FindViewById<MaterialCardView>(viewId));
        }

        public static CardButtonView Bind(MaterialCardView cardView)
        {
            return new CardButtonView(cardView);
        }
    }
}
