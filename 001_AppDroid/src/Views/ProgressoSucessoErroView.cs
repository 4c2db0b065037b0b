/*
 * Shows progress, success or error by switching a ViewFlipper's displayed child, so the flipper's
 * children must be in that order at indices 0, 1 and 2.
 */
using Android.Widget;

namespace App.Droid.Views
{
    public class ProgressoSucessoErroView
    {
        const int IndiceProgresso = 0;
        const int IndiceSucesso = 1;
        const int IndiceErro = 2;

        readonly ViewFlipper _root;

        public ProgressoSucessoErroView(ViewFlipper root)
        {
            _root = root;
        }

        public void NotificarProgresso()
        {
            _root.DisplayedChild = IndiceProgresso;
        }

        public void NotificarSucesso()
        {
            _root.DisplayedChild = IndiceSucesso;
        }

        public void NotificarErro()
        {
            _root.DisplayedChild = IndiceErro;
        }
    }
}
