/*
 * A collapsible "show more / show less" row for a policy card, built from a clickable root and a
 * divider found in an ancestor view. Each click on the root flips a two-value state, updates the
 * title text, the visibility of the discount count and the icon rotation, and then raises the
 * event for the state that was left. The owner subscribes to those events to expand or collapse
 * content, sets the count with AtribuirQuantidadeDescontos, and shows or removes the whole row
 * with Aparecer and Desaparecer.
 */
using Android.Views;
using Android.Widget;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaCardMostrarMais
    {
        /// <summary>
        /// Two states of the toggle; MostrarMais is the first member, so it is the default value a
        /// new instance starts in.
        /// </summary>
        private enum Estado
        {
            MostrarMais,
            MostrarMenos
        }

        private const string MostrarMaisTexto = "Mostrar mais";
        private const string MostrarMenosTexto = "Mostrar menos";

        /// <summary>
        /// Composite format filled by AtribuirQuantidadeDescontos, e.g. quantidade 3 gives "3
        /// descontos".
        /// </summary>
        private const string QuantidadeDescontosTexto = "{0} descontos";

        private readonly ViewGroup _root;
        /// <summary>
        /// Shown and hidden together with the root so the divider never remains without its row.
        /// </summary>
        private readonly View _divisor;
        private readonly TextView _titulo;
        private readonly ImageView _icone;
        private readonly TextView _quantidadeDescontos;

        /// <summary>
        /// Never set in the constructor, so it starts at MostrarMais; only the two Transitar
        /// methods change it afterwards.
        /// </summary>
        private Estado _estado;

        /// <summary>
        /// Child views are looked up inside root, so root must contain the title, icon and count
        /// ids; instances come from the factory or from subclasses.
        /// </summary>
        protected PoliticaCardMostrarMais(ViewGroup root, View divisor)
        {
            _root = root;
            _divisor = divisor;

            _titulo = root.FindViewById<TextView>(Resource.Id.text_view_politicas_card_titulo);
            _icone = root.FindViewById<ImageView>(Resource.Id.image_view_politicas_card_icone);
            _quantidadeDescontos = root.FindViewById<TextView>(Resource.Id.text_view_politicas_card_quantidade_descontos);

            root.Click += RootOnClick;
        }

        public event System.EventHandler MostrarMaisClicado;
        public event System.EventHandler MostrarMenosClicado;

        /// <summary>
        /// Both ids are searched under ancestor; if either is absent the constructor receives null.
        /// </summary>
        public static PoliticaCardMostrarMais MakeFromPoliticaCard(View ancestor)
        {
            return new PoliticaCardMostrarMais(
                ancestor.FindViewById<ViewGroup>(Resource.Id.politicas_card_mostrar_mais_mostrar_mais),
                ancestor.FindViewById<View>(Resource.Id.politicas_card_mostrar_mais_divider)
            );
        }

        public void AtribuirQuantidadeDescontos(int quantidade)
        {
            _quantidadeDescontos.Text = string.Format(QuantidadeDescontosTexto, quantidade);
        }

        private void RootOnClick(object sender, System.EventArgs e)
        {
            // The view is switched to the new state before the event fires, so handlers run with
            // the new title and rotation already applied.
            switch (_estado)
            {
                case Estado.MostrarMais:
                    TransitarParaEstadoMostrarMenos();
                    MostrarMaisClicado?.Invoke(this, System.EventArgs.Empty);
                    break;

                case Estado.MostrarMenos:
                    TransitarParaEstadoMostrarMais();
                    MostrarMenosClicado?.Invoke(this, System.EventArgs.Empty);
                    break;
            }
        }

        private void TransitarParaEstadoMostrarMais()
        {
            _titulo.Text = MostrarMaisTexto;
            _quantidadeDescontos.Visibility = ViewStates.Visible;
            _icone.Rotation = 0;
            _estado = Estado.MostrarMais;
        }

        private void TransitarParaEstadoMostrarMenos()
        {
            _titulo.Text = MostrarMenosTexto;
            // Invisible rather than Gone keeps the count's space in the layout, so the row does
            // not shift while expanded.
            _quantidadeDescontos.Visibility = ViewStates.Invisible;
            // Rotating by 180 turns the icon upside down; TransitarParaEstadoMostrarMais sets it
            // back to 0.
            _icone.Rotation = 180;
            _estado = Estado.MostrarMenos;
        }

        public void Aparecer()
        {
            _root.Visibility = ViewStates.Visible;
            _divisor.Visibility = ViewStates.Visible;
        }

        public void Desaparecer()
        {
            // Gone removes both views from layout entirely, unlike the Invisible used for the
            // count.
            _root.Visibility = ViewStates.Gone;
            _divisor.Visibility = ViewStates.Gone;
        }
    }
}
