/*
 * Keyboard helpers for activities: hiding or showing the system soft keyboard for a view, and a
 * dialog-based numeric keypad. MostrarTecladoNumerico inflates a keypad layout and routes every
 * key through one click handler, which edits a text field through AplicarMascara with the quantity
 * field type. On Ok it passes the typed text to the caller's callback. Keys are told apart by
 * their Tag: the comma and backspace buttons get enum names as tags, and any other tag falls to
 * the default branch, which inserts the button's own text.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using App.Droid.Utils.Extensoes_Android_e_Java;
using Core.CasasDecimais;
using System.Collections.Generic;

namespace App.Droid.Utils
{
    public static class TecladoUtils
    {
        /// <summary>
        /// Receives the keypad's final text when the user confirms.
        /// </summary>
        public delegate void CallBackTecladoNumerico(string valueType);

        public static void SumirTeclado(Activity activity, View view)
        {
            InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Activity.InputMethodService);
            // The window token lets the keyboard be hidden through any view attached to the
            // window; 0 passes no extra flags.
            imm.HideSoftInputFromWindow(view.ApplicationWindowToken, 0);
        }

        public static void MostrarTeclado(Activity activity, View view)
        {
            // Focus comes first so the input method has a focused view to attach to before the
            // keyboard is forced open.
            view.RequestFocus();
            InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Activity.InputMethodService);
            imm.ShowSoftInput(view, ShowFlags.Forced);
        }

        public static void MostrarTecladoNumerico(Activity activity, string mensagem, CallBackTecladoNumerico callback)
        {
            // Declared before the builder so the button handlers below can capture it. It is
            // assigned only when Create runs, so the dismiss calls use null-conditionals.
            AlertDialog dialog = null;
            var builder = new AlertDialog.Builder(activity, 2132017588);
            var view = activity.LayoutInflater.Inflate(Resource.Layout.fragment_padrao_teclado_numerico, null);
            // This view shows the keypad's current text; it is cleared to empty below.
            var qtd = view.FindViewById<TextView>(Resource.Id.editTextContainer);

            var teclas = new List<Button>()
            {
                view.FindViewById<Button>(Resource.Id.tecla_numero_0),
                view.FindViewById<Button>(Resource.Id.tecla_numero_1),
                view.FindViewById<Button>(Resource.Id.tecla_numero_2),
                view.FindViewById<Button>(Resource.Id.tecla_numero_3),
                view.FindViewById<Button>(Resource.Id.tecla_numero_4),
                view.FindViewById<Button>(Resource.Id.tecla_numero_5),
                view.FindViewById<Button>(Resource.Id.tecla_numero_6),
                view.FindViewById<Button>(Resource.Id.tecla_numero_7),
                view.FindViewById<Button>(Resource.Id.tecla_numero_8),
                view.FindViewById<Button>(Resource.Id.tecla_numero_9),
            };
            var virgula = view.FindViewById<Button>(Resource.Id.tecla_virgula);
            // ToString gives the same string as nameof(TipoTeclaNumerica.Virgula), which is what
            // the switch matches on.
            virgula.Tag = TipoTeclaNumerica.Virgula.ToString();
            teclas.Add(virgula);

            var backspace = view.FindViewById<Button>(Resource.Id.tecla_limpar);
            backspace.Tag = TipoTeclaNumerica.Backspace.ToString();
            teclas.Add(backspace);

            qtd.Text = "";

            foreach (var tecla in teclas)
            {
                tecla.Click += (sender, e) =>
                {
                    Button c = (Button)sender;
                    switch ((string)c.Tag)
                    {
                        case nameof(TipoTeclaNumerica.Backspace):
                            // Skipping empty or whitespace text keeps the position Length - 1 from
                            // going below zero.
                            if (string.IsNullOrWhiteSpace(qtd.Text))
                            {
                                break;
                            }
                            // Passes an empty insertion at the last index with a count of 1. For
                            // "12" the call gets position 1 and count 1.
                            qtd.Text = AplicarMascara.Executar(CamposEnum.Quantidade, qtd.Text, "", qtd.Text.Length - 1, 1);
                            break;
                        case nameof(TipoTeclaNumerica.Virgula):
                            // Inserts a comma at the end of the current text, replacing nothing.
                            qtd.Text = AplicarMascara.Executar(CamposEnum.Quantidade, qtd.Text, ",", qtd.Text.Length, 0);
                            break;
                        default:
                            // Digit keys insert their button label at the end of the text,
                            // replacing nothing.
                            qtd.Text = AplicarMascara.Executar(CamposEnum.Quantidade, qtd.Text, ((Button)sender).Text, qtd.Text.Length, 0);
                            break;
                    }
                };
            }

            builder.SetView(view);

            // Ok hands the current text to the callback, even an empty string, before closing;
            // Cancelar below closes without calling it.
            builder.SetNegativeButton("Ok", delegate
            {
                callback(qtd.Text);
                dialog?.Dismiss();
            });
            builder.SetPositiveButton("Cancelar", delegate
            {
                dialog?.Dismiss();
            });
            builder.SetMessage(mensagem);
            dialog = builder.Create();
            dialog.Show();
        }
    }
}
