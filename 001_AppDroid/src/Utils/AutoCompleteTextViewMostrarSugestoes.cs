/*
 * Makes an AutoCompleteTextView open its suggestion drop-down when it gains focus, is clicked, or
 * has its text cleared. Each listener returns early if the owning Activity is finishing, and it
 * defers ShowDropDown with Post. A flag lets callers suppress the drop-down, and
 * ExecutarSemMostrarSugestoes wraps an action in that suppression.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace App.Droid.Utils
{
    public class AutoCompleteTextViewMostrarSugestoes
    {
        readonly Context _context;
        AutoCompleteTextView _view;
        bool _habilitado = true;

        public AutoCompleteTextViewMostrarSugestoes(AutoCompleteTextView view, Context context)
        {
            _view = view;
            _context = context;
        }

        bool Desabilitado => !_habilitado;

        public void MostrarSugestoesAoInteragir()
        {
            MostrarSugestoesOnFocus();
            MostrarSugestoesOnClick();
            MostrarSugestoesQuantoTextoVazio();
        }

        public void MostrarSugestoesOnFocus()
        {
            // The flag is read when the event fires, so disabling suggestions later also silences
            // this listener.
            _view.FocusChange += (sender, args) =>
            {
                if (ActivityJaFoiFinalizada())
                    return;

                if (Desabilitado)
                    return;

                if (args.HasFocus)
                {
                    _view.Post(() =>
                    {
                        _view.ShowDropDown();
                    });
                }
            };
        }

        bool ActivityJaFoiFinalizada()
        {
            // Only an Activity can count as finished; any other Context always gives false.
            if (_context is Activity activity && activity.IsFinishing)
                return true;
            return false;
        }

        public void MostrarSugestoesOnClick()
        {
            // Unlike the focus and text listeners, this one checks the flag only once, when
            // subscribing. If suggestions are disabled now, no click listener is added, and a
            // later DesabilitarSugestoes does not affect clicks.
            if (Desabilitado)
                return;

            _view.Click += (sender, args) =>
            {
                if (ActivityJaFoiFinalizada())
                    return;

                _view.Post(() =>
                {
                    _view.ShowDropDown();
                });
            };
        }

        public void MostrarSugestoesQuantoTextoVazio()
        {
            _view.TextChanged += async (sender, args) =>
            {
                if (ActivityJaFoiFinalizada())
                    return;

                if (Desabilitado)
                    return;

                // Only an empty field triggers the drop-down, for example after the user deletes
                // all the text.
                if (ViewTemTexto())
                    return;

                // The checks above run synchronously before this 300 ms wait. Text set inside
                // ExecutarSemMostrarSugestoes is therefore filtered out before the flag is turned
                // back on.
                await Task.Delay(TimeSpan.FromMilliseconds(300));

                _view.Post(() =>
                {
                    _view.ShowDropDown();
                });
            };
        }

        bool ViewTemTexto()
        {
            return !string.IsNullOrEmpty(_view.Text);
        }

        public void HabilitarSugestoes()
        {
            _habilitado = true;
        }

        public void DesabilitarSugestoes()
        {
            _habilitado = false;
        }

        public void ExecutarSemMostrarSugestoes(Action action)
        {
            // A null action returns without touching the flag.
            if (action == null)
                return;

            // If the action throws, HabilitarSugestoes is never reached and suggestions stay
            // disabled.
            DesabilitarSugestoes();
            action();
            HabilitarSugestoes();
        }
    }
}
