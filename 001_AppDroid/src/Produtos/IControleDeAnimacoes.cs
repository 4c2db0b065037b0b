/*
 * Start and end hooks of an animation, each given the container view and the icon view.
 */
using Android.Views;

namespace App.Droid.Produtos
{
    public interface IControleDeAnimacoes
    {
        void OnStart(View container, View icon);
        void OnEnd(View container, View icon);
    }
}
