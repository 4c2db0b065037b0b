/*
 * Masks an EditText as a fixed-scale decimal. Key entry is limited to digits, and after every text
 * change the text is reformatted through Formatacao, the parsed value is stored, and the cursor
 * moves to the end. For nullable fields, an edit that leaves a stored zero unchanged empties the
 * field. For non-nullable fields, gaining focus with empty text fills in zero at the configured
 * scale.
 */
using System;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Core.Infraestrutura.Utils;

namespace App.Droid.Utils;

public class EditTextInputTypeDecimalDigits
{
    private const string AllNumbers = "0123456789";
    private readonly int _scale;
    private readonly bool _isNullable;
    private decimal? _oldValue;

    private EditTextInputTypeDecimalDigits(int scale, bool isNullable)
    {
        _scale = scale;
        _isNullable = isNullable;
    }

    public static void SetInputTypeToDecimalDigits(EditText editText, int scale, bool isNullable)
    {
        EnsureOnlyNumbersWillBeAccepted(editText);

        var editTextMasked = new EditTextInputTypeDecimalDigits(scale, isNullable);
        editText.TextChanged -= editTextMasked.ApplyMask;
        editText.TextChanged += editTextMasked.ApplyMask;

        editText.FocusChange -= editTextMasked.EditTextOnFocusChange(editText, scale);
        editText.FocusChange += editTextMasked.EditTextOnFocusChange(editText, scale);
    }

    private static void EnsureOnlyNumbersWillBeAccepted(EditText editText)
    {
        // DigitsKeyListener admits only 0–9, so any separators in the text come from the
        // formatting in ApplyMask, not from typing.
        editText.SetRawInputType(InputTypes.ClassPhone);
        editText.KeyListener = DigitsKeyListener.GetInstance(AllNumbers);
    }

    private EventHandler<View.FocusChangeEventArgs> EditTextOnFocusChange(EditText editText, int scale)
    {
        return (sender, e) =>
        {
            if (!e.HasFocus)
                return;

            // Moves the cursor to the end so new digits are appended, matching ApplyMask's cursor
            // placement.
            editText.SetSelection(editText.Text.Length);
            if (EhTextoVazioENuloNaoPermitido(editText))
                editText.Text = Formatacao.NumeroDecimal("0", scale);
        };
    }

    private bool EhTextoVazioENuloNaoPermitido(EditText editText)
    {
        return !_isNullable && editText.Text == string.Empty;
    }

    protected void ApplyMask(object sender, TextChangedEventArgs e)
    {
        var editText = sender as EditText;

        // Unsubscribing before assigning Text stops that assignment from raising TextChanged back
        // into this method; it is re-added at the end, on the overflow path as well.
        editText.TextChanged -= ApplyMask;
        try
        {
            if (_isNullable)
                ApplyMaskToNullableDecimal(editText);
            else
                ApplyMaskToNonNullableDecimal(editText);

            StoreValue(editText);
        }
        catch (OverflowException)
        {
            editText.Text = Formatacao.NumeroDecimal(_oldValue, _scale);
        }

        editText.SetSelection(editText.Text.Length);
        editText.TextChanged += ApplyMask;
    }

    private void ApplyMaskToNonNullableDecimal(EditText editText)
    {
        editText.Text = Formatacao.NumeroDecimal(editText.Text, _scale);
    }

    private void ApplyMaskToNullableDecimal(EditText editText)
    {
        if (IsUserTryingToEraseAZeroValuedField(editText))
        {
            editText.Text = string.Empty;
            return;
        }

        editText.Text = Formatacao.NumeroDecimalNulavel(editText.Text, _scale);
    }

    /// <summary>
    /// True only when the stored value is 0 and the edited text still parses to 0. The field is
    /// then emptied, and StoreValue records whatever parses from the empty text.
    /// </summary>
    private bool IsUserTryingToEraseAZeroValuedField(EditText editText)
    {
        var outroValor = editText.Text;
        return Formatacao.ParseNumeroDecimalNulavel(outroValor) == _oldValue
            && _oldValue == 0;
    }

    private void StoreValue(EditText editText)
    {
        _oldValue = Formatacao.ParseNumeroDecimalNulavel(editText.Text);
    }
}
