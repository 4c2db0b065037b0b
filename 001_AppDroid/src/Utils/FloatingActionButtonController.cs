/*
 * Wraps the activity's fabNovaTarefa floating action button. It gives the button a black add icon
 * on construction and lets screens set its visibility and its click action.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Google.Android.Material.FloatingActionButton;
using System;

namespace App.Droid.Utils
{
    public class FloatingActionButtonController
    {
        private readonly FloatingActionButton _fab;

        public FloatingActionButton Fab => _fab;

        public FloatingActionButtonController(Activity activity)
        {
            _fab = activity.FindViewById<FloatingActionButton>(Resource.Id.fabNovaTarefa);
            _fab.SetImageDrawable(ImageUtils.DrawableMaker(_fab, Resource.Drawable.ic_add, Color.Black));
        }

        public void Configurar(ViewStates visibilidade, Action acaoDoBotao)
        {
            _fab.Visibility = visibilidade;

            // A handler is attached only when the button ends up visible; a call that hides it
            // leaves its click handlers unchanged.
            if (_fab.Visibility == ViewStates.Visible)
                _fab.Click += (a, b) =>
                {
                    acaoDoBotao();
                };
        }

        public void Configurar(ViewStates visibilidade)
        {
            _fab.Visibility = visibilidade;
        }

        public void Configurar(Action acaoDoBotao)
        {
            // Each call adds one more handler and keeps the earlier ones, so after two calls a
            // click runs both actions; a null action does nothing.
            _fab.Click += (a, b) =>
            {
                acaoDoBotao?.Invoke();
            };
        }
    }
}
