/*
 * Handles an icon's appearance around an injected AnimatorSet for IControleDeAnimacoes: OnStart
 * reveals the icon and starts the set, and OnEnd hides the icon.
 */
using Android.Animation;
using Android.Views;
using App.Droid.Produtos;

namespace App.Droid.Utils.UI
{
    public class ControleDeAnimacoes : IControleDeAnimacoes
    {
        private readonly AnimatorSet _animatorSet;

        public ControleDeAnimacoes(AnimatorSet animatorSet)
        {
            _animatorSet = animatorSet;
        }

        public void OnStart(View container, View icon)
        {
            // The icon is made visible before the set starts, so its first frames are shown.
            icon.ExibirView(true);
            _animatorSet.Start();
        }

        public void OnEnd(View container, View icon)
        {
            icon.ExibirView(false);
        }
    }
}
