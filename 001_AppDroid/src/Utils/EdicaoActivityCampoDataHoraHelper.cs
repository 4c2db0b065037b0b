/*
 * Turns EditText fields into picker-driven inputs. Each registered field is keyed by the hash of
 * its name plus id, stored in a date map or a time map, and has raw input disabled. It then opens
 * a DatePickerDialog or TimePickerDialog on click or focus change, but only while it holds focus.
 * A picker's set callback writes formatted text back and clears the field error, and its neutral
 * "Limpar" button empties the field. Callers can also ask whether a view is a registered date or
 * time field, and can move focus to one without opening its picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using App.Droid.Extensions;
using AndroidX.AppCompat.App;
using Core.Infraestrutura.Utils;

namespace App.Droid.Utils;

public class EdicaoActivityCampoDataHoraHelper
{
    private readonly AppCompatActivity _activity;
    /// <summary>
    /// Keys come from GerarId over nome + campoId, so registering the same pair again replaces the
    /// stored entry, while ConfigurarComportamentoDeInput adds its event handlers once more.
    /// </summary>
    private Dictionary<int, (string nome, EditText campo)> _camposData = new();
    private Dictionary<int, (string nome, EditText campo)> _camposHora = new();
    /// <summary>
    /// Set to false only inside RequestFocusWithoutPickerDialog; while false, click and focus
    /// events open no picker.
    /// </summary>
    private bool _mostrarPickerDialog = true;

    public EdicaoActivityCampoDataHoraHelper(AppCompatActivity activity)
    {
        _activity = activity;
    }

    public void CampoData(EditText campo, string nome, int campoId)
    {
        // For example, nome "Data" with campoId 3 formats to "Data3", and that string's hash
        // becomes the key.
        var id = GerarId(string.Format("{0}{1}", nome, campoId));

        _camposData[id] = (nome, campo);
        ConfigurarComportamentoDeInput(campo, id);
    }

    public void CampoHora(EditText campo, string nome, int campoId)
    {
        var id = GerarId(string.Format("{0}{1}", nome, campoId));

        _camposHora[id] = (nome, campo);
        ConfigurarComportamentoDeInput(campo, id);
    }

    private void ConfigurarComportamentoDeInput(EditText campo, int id)
    {
        // Losing focus also raises FocusChange, but DeveMostrarODialog filters that out because
        // the field no longer has focus.
        campo.Click += (sender, e) => MostrarDialogData(id, campo);
        campo.FocusChange += (sender, e) => MostrarDialogData(id, campo);

        campo.SetRawInputType(InputTypes.Null);
    }

    private static int GerarId(string nome)
    {
        return nome.GetHashCode();
    }

    private void MostrarDialogData(int id, EditText campo)
    {
        if (!DeveMostrarODialog(campo))
            return;

        // The two checks are independent, so an id present in both maps would open both pickers.
        if (EhDialogDeCampoData(id))
            CriarDialogDeData(id).Show();

        if (EhDialogDeCampoHora(id))
            CriarDialogDeHora(id).Show();
    }

    private bool DeveMostrarODialog(EditText campo)
    {
        return campo.HasFocus && _mostrarPickerDialog;
    }

    private bool EhDialogDeCampoData(int id)
    {
        return _camposData.Keys.Contains(id);
    }

    private bool EhDialogDeCampoHora(int id)
    {
        return _camposHora.Keys.Contains(id);
    }

    private Dialog CriarDialogDeData(int id)
    {
        var dialog = _camposData[id];
        var (nome, campoData) = dialog;

        // Defaults to today, and non-blank text is parsed with today passed as the fallback value.
        var now = DateTime.Today;
        if (!string.IsNullOrWhiteSpace(campoData.Text))
            now = Formatacao.ParseDataSimples(campoData.Text, DateTime.Today);

        // DatePickerDialog months are zero-based, so the month is passed as Month - 1; for
        // example, March (3) becomes 2.
        var datePickerDialog = new DatePickerDialog(_activity, (sender, e) =>
        {
            campoData.Text = Formatacao.DataSimples(e.Date);
            campoData.ClearError();
        }, now.Year, now.Month - 1, now.Day);

        // -3 is Android's DialogInterface.BUTTON_NEUTRAL, which puts "Limpar" beside the usual OK
        // and cancel buttons.
        datePickerDialog.SetButton(-3, "Limpar", (sender, e) =>
        {
            LimparCampo(campoData);
        });

        datePickerDialog.SetTitle(nome);

        return datePickerDialog;
    }

    private Dialog CriarDialogDeHora(int id)
    {
        var dialog = _camposHora[id];
        var (nome, campoHora) = dialog;

        // An empty field opens the picker at the current local time of day, and the final true
        // argument selects 24-hour mode.
        var time = DateTimeOffset.Now.TimeOfDay;
        if (!string.IsNullOrWhiteSpace(campoHora.Text))
            time = Formatacao.ParseHoraSimples(campoHora.Text);

        var timePickerDialog = new TimePickerDialog(_activity, (sender, e) =>
        {
            campoHora.Text = Formatacao.Hora(e.HourOfDay, e.Minute);
            campoHora.ClearError();
        }, time.Hours, time.Minutes, true);

        timePickerDialog.SetButton(-3, "Limpar", (sender, e) =>
        {
            LimparCampo(campoHora);
        });

        timePickerDialog.SetTitle(nome);

        return timePickerDialog;
    }

    private void LimparCampo(EditText campo)
    {
        campo.Text = string.Empty;
        campo.ClearError();
    }

    public bool EhCampoData(View campo)
    {
        // Compares by reference against the registered EditText instances, so only the exact view
        // objects passed to CampoData match.
        return _camposData.Values.Any(tuple => tuple.campo == campo);
    }

    public bool EhCampoHora(View campo)
    {
        return _camposHora.Values.Any(tuple => tuple.campo == campo);
    }

    public bool EhCampoDataOuHora(View campo)
    {
        return EhCampoData(campo) || EhCampoHora(campo);
    }

    /// <summary>
    /// The flag is false only for the duration of RequestFocus, so it suppresses the picker only
    /// for focus events raised synchronously inside that call.
    /// </summary>
    public void RequestFocusWithoutPickerDialog(View campo)
    {
        _mostrarPickerDialog = false;
        campo.RequestFocus();
        _mostrarPickerDialog = true;
    }
}
