/*
 * A date field built on CampoTexto. It inflates its own layout, runs the shared setup steps and
 * opens a date picker dialog when the inner edit text is tapped. The dialog starts from the
 * field's current text when that text parses, and from today otherwise. The chosen date is written
 * back into the field, and a neutral button clears it.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;

namespace App.Droid.Utils.Componentes.CampoTexto
{
    public class CampoData : global::App.Droid.Utils.Componentes.CampoTexto.CampoTexto
    {
        public CampoData(Context context) : base(context)
        {
        }

        public CampoData(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CampoData(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public CampoData(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }
    
        /// <summary>
        /// Replaces the base layout with campo_data. _tilCampoTexto is looked up before the click
        /// listener is registered at the end, because that registration goes through its EditText.
        /// </summary>
        protected override void ConfigurarViews(Context context)
        {
            // The input type is set here rather than read from attributes, so a CampoData field is
            // always of the Data type.
            _inputType = CampoTextoInputType.Data;
            
            var layoutInflate = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            layoutInflate.Inflate(Resource.Layout.campo_data, this);

            _tilCampoTexto = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.campoTexto_campoTexto);

            AdicionarFloatLabel(_floatLabel);
            AtribuirMaxLength(_maxLength);
            AtribuirLinhasVisiveis(_maxLines);
            ConfigurarMensagemAjuda(_mensagemAjuda);
            ConfigurarBotaoFechar(_endImage);
            ConfigurarMascara();
            
            // Routes taps on the edit text to OnClick below, which is what opens the calendar.
            _tilCampoTexto.EditText.SetOnClickListener(this);
        }

        public override void OnClick(View v)
        {
            // base.OnClick runs for every view. Only a tap whose view id matches the inner edit
            // text opens the calendar.
            base.OnClick(v);

            if (v.Id == _tilCampoTexto.EditText.Id)
            {
                // A new dialog is built on each tap, so it always reflects the text the field
                // holds at that moment.
                var calendarioDialog = CriarDialogDeData();
                calendarioDialog.Show();
            }
        }

        private Dialog CriarDialogDeData()
        {
            var campoData = _tilCampoTexto.EditText;
            var hoje = DateTime.Today;

            // Starts the calendar at the current field value. The text must match dd/MM/yyyy
            // exactly, or the calendar starts at today.
            if (!string.IsNullOrWhiteSpace(campoData.Text)
                && DateTime.TryParseExact(campoData.Text, "dd/MM/yyyy", Thread.CurrentThread.CurrentCulture, System.Globalization.DateTimeStyles.None, out var dataAtual))
            {
                hoje = dataAtual;
            }
            
            // DatePickerDialog expects a zero-based month, hence hoje.Month - 1. For example, a
            // date in March opens at month index 2.
            DatePickerDialog calendarioDialog = new DatePickerDialog(Context, 
                (_, e) => 
                {
                    // Written in the same format that TryParseExact reads, so reopening the calendar
                    // shows the chosen date.
                    campoData.Text = e.Date.ToString("dd/MM/yyyy");
                    // Picking a date clears any error currently shown on the field.
                    EsconderErro();
                }, hoje.Year, hoje.Month - 1, hoje.Day);

            // The neutral "Limpar" button calls Limpar instead of setting a date.
            calendarioDialog.SetButton((int)DialogButtonType.Neutral, "Limpar", (sender, e) =>
            {
                Limpar();
            });
            
            // The dialog title is the field's float label.
            calendarioDialog.SetTitle(_floatLabel);
            return calendarioDialog;
        }
    }
}
