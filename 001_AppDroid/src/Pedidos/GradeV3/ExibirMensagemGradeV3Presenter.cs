/*
 * Shows grade messages as long snackbars on the view given to the constructor. Success messages
 * use the default look, while error messages get their own background color; any other message
 * type throws.
 */
using System;
using Android.Content;
using Android.Views;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using Core.Pedidos.ViewModels;

namespace App.Droid.Pedidos.GradeV3
{
    using global::App.Droid.Utils;

    public class ExibirMensagemGradeV3Presenter : IExibirMensagemGradeV3Presenter
    {
        private readonly View _view;

        /// <summary>
        /// The view anchors every snackbar and supplies the context for the color lookup.
        /// </summary>
        public ExibirMensagemGradeV3Presenter(View view)
        {
            _view = view;
        }

        public void Executar(string mensagem, TipoDaMensagem tipoDaMensagem)
        {
            switch (tipoDaMensagem)
            {
                case TipoDaMensagem.MensagemDeSucesso:
                    Snackbar.Make(_view, mensagem, Snackbar.LengthLong).Show();
                    break;

                // Error messages, such as a quantity below the multiple, use a dedicated background
                // tint to stand out from plain success messages.
                case TipoDaMensagem.MensagemDeErro:
                    var snackBar = Snackbar.Make(_view, mensagem, Snackbar.LengthLong);

                    snackBar.SetBackgroundTint(ContextCompat.GetColor(_view.Context, Resource.Color.snackBarBackgroundColor));
                   
                    snackBar.Show();
                    break;
                // Types other than success and error are rejected with
                // ArgumentOutOfRangeException, so nothing is shown for them.
                default:
                    throw new ArgumentOutOfRangeException(nameof(tipoDaMensagem), tipoDaMensagem, null);
            }
        }
    }
}
