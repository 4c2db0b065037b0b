/*
 * Shows how many days remain before a payment or before the trial ends, using the options menu
 * item with id trial. The icon is chosen by the day count and the title by the day count and by
 * whether the user is a client. Nothing happens when the menu has no such item.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using Core.Administrativo.AlertaDeVencimento;

namespace App.Droid.Presenters
{
    public class ExibirAlertaDeVencimentoPresenter : IExibirAlertaDeVencimentoPresenter
    {
        private Activity activity;
        private IMenu menu;
        /// <summary>
        /// True selects payment-due wording and false selects trial-ending wording in
        /// ObterTituloIcone.
        /// </summary>
        private bool isCliente;

        public ExibirAlertaDeVencimentoPresenter(Activity activity, IMenu menu, bool isCliente)
        {
            this.activity = activity;
            this.menu = menu;
            this.isCliente = isCliente;
        }

        public void ApresentarAlertaDeVencimento(int dias)
        {
            // FindItem returns null when the menu lacks this item, and the whole update is then
            // skipped.
            var trial = menu.FindItem(Resource.Id.trial);

            if (trial != null)
            {
                // The icon is resolved by name at runtime. For example, dias = 5 looks up the
                // drawable ic_trial_5 in the app's own package.
                string nomeDrawable = $"ic_trial_{dias}";
                Drawable icone = ContextCompat.GetDrawable(
                    activity,
                    activity.Resources.GetIdentifier(
                        nomeDrawable,
                        "drawable",
                        activity.PackageName));

                string tituloIcone = ObterTituloIcone(dias, isCliente);
                
                // The item is made visible at the same time as its icon and title are set.
                trial.SetVisible(true);
                trial.SetIcon(icone);
                trial.SetTitle(tituloIcone);
            }
        }

        public void EsconderAlertaDeVencimento()
        {
        }

        /// <summary>
        /// Three ranges: above 1 gives a count phrase, exactly 1 gives "tomorrow", and anything
        /// else, including 0 and negative values, gives "today". For example, a client with dias =
        /// 3 gets "3 dias para o próximo pagamento", and a non-client with dias = 1 gets "Seu teste
        /// termina amanhã".
        /// </summary>
        private string ObterTituloIcone(int dias, bool isCliente)
        {
            string textTitle = "";

            if (isCliente)
            {
                if (dias > 1)
                {
                    textTitle = dias + " dias para o próximo pagamento";
                }
                else if (dias == 1)
                {
                    textTitle = "Sua conta vence amanhã";
                }
                else
                {
                    textTitle = "Sua conta vence hoje";
                }
            }
            else
            {
                if (dias > 1)
                {
                    textTitle = dias + " dias para o fim do seu período de testes";
                }
                else if (dias == 1)
                {
                    textTitle = "Seu teste termina amanhã";
                }
                else
                {
                    textTitle = "Seu teste termina hoje";
                }
            }

            return textTitle;
        }
    }
}
