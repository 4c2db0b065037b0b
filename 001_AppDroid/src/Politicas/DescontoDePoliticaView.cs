/*
 * Binds an Android EditText to a discount view model in both directions. The view model's display
 * text is written into the field once, at construction. After that, every edit is pushed back
 * through NotificarDescontoUiAtualizado. Dispose only removes the TextChanged subscription, so the
 * EditText stays usable but no longer forwards edits.
 */
using Android.Text;
using Android.Widget;
using App.Droid.Extensions;
using AndroidX.AppCompat.Widget;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using System;

namespace App.Droid.Politicas
{
    public class DescontoDePoliticaView : IDisposable
    {
        private readonly EditText _view;
        public DescontoDePoliticaView(EditText view, DescontoDePoliticaViewModel viewModel) 
        {
            _view = view;
            ViewModel = viewModel;
            // The text is assigned before AssinarEventos, so this initial value is not echoed back
            // into the view model.
            _view.Text = ViewModel.DescontoUi;
            AssinarEventos();
        }
        public DescontoDePoliticaView(EditText view, DescontoDePoliticaViewModel viewModel, ITextWatcher watcher) 
        {
            _view = view;
            ViewModel = viewModel;
            // Sets the initial text through the extension with the given watcher, so that watcher
            // is not fired by the initial value, and the TextChanged subscription is added only
            // afterwards.
            _view.AlterarTextoSemDispararEvento(ViewModel.DescontoUi, watcher);
            AssinarEventos();
        }
        public static DescontoDePoliticaView Make(AppCompatEditText editText, RegraDeDescontoStruct regra) 
        {
            return new DescontoDePoliticaView(editText, DescontoDePoliticaViewModel.Make(regra));
        }

        public DescontoDePoliticaViewModel ViewModel { get; }

        private void AssinarEventos() 
        {
            _view.TextChanged += ViewOnTextChanged;
        }
        private void DessassinarEventos() 
        {
            _view.TextChanged -= ViewOnTextChanged;
        }

        private void ViewOnTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Reads the whole current text from the view instead of the event arguments, so the
            // model always receives the full field content.
            ViewModel.NotificarDescontoUiAtualizado(_view.Text);
        }

        public EditText AsView()
        {
            return _view;
        }

        public static implicit operator EditText(DescontoDePoliticaView @this)
        {
            // Converting a null wrapper throws NullReferenceException, because AsView is called on
            // it.
            return @this.AsView();
        }

        public void Dispose()
        {
            DessassinarEventos();
        }
    }
}
