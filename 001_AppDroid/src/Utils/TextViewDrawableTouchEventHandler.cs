/*
 * Runs an action when the user taps the drawable shown at the right end of an EditText, without
 * taking over other touches. The touch handler lets every event through unless it is a finger lift
 * inside the right drawable's horizontal zone. Only then does it run the action and mark the event
 * handled.
 */
using System;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace App.Droid.Utils
{
    public static class TextViewDrawableTouchEventHandler
    {
        /// <summary>
        /// Indices into GetCompoundDrawables, which returns the left, top, right and bottom
        /// drawables in that order.
        /// </summary>
        private const int DrawableDaEsquerda = 0;
        private const int DrawableDeCima = 1;
        private const int DrawableDaDireita = 2;
        private const int DrawableDeBaixo = 3;

        public static void ConfigurarClickNoDrawableDaDireita(EditText view, Action action)
        {
            view.Touch += (sender, args) => { DispararAcaoAoClicarNoDrawableDaDireita(sender, args, action); };
        }

        private static void DispararAcaoAoClicarNoDrawableDaDireita(object sender, View.TouchEventArgs e, Action action)
        {
            var view = (EditText) sender;
            // Starts unhandled, so the EditText keeps its normal touch handling for touches that
            // miss the icon.
            e.Handled = false;

            // Only the Up action counts, so the action runs once per tap and not on down and move
            // events as well.
            if (!EventoDeClique(e)) return;

            var drawableDireita = view.GetCompoundDrawables()[DrawableDaDireita];

            if (drawableDireita == null) return;

            if (!ZonaClicavelDoDrawableDaDireita(e, view, drawableDireita)) return;
            
            action();
            e.Handled = true;
        }

        private static bool ZonaClicavelDoDrawableDaDireita(View.TouchEventArgs e, EditText view, Drawable drawable)
        {
            // Compares the X of the touch with the view's width, both relative to the view itself.
            var yClique = e.Event.GetX();
            // Example: a 400 px wide field with a 48 px drawable accepts touches with X of 352 or
            // more. The vertical position is not checked.
            var xDrawableEsquerda = view.Width - drawable.Bounds.Width();
            
            return yClique >= xDrawableEsquerda;
        }

        private static bool EventoDeClique(View.TouchEventArgs e)
        {
            return e.Event.Action == MotionEventActions.Up;
        }
    }
}
