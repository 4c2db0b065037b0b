/*
 * Text watcher that reformats a decimal EditText on every edit. BeforeTextChanged records the old
 * text, the edit start and how many characters are being replaced. OnTextChanged cuts out the
 * newly typed characters, AplicarMascara.Executar builds the masked text from these parts, and the
 * result is written back with the caret at the end. The _ignorar flag is set during the
 * write-back, because assigning Text fires this watcher again and would otherwise recurse. The
 * optional callback is told which field changed after each user edit.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Widget;
using Core.CasasDecimais;
using Core.Infraestrutura.Utils;
using Exception = Java.Lang.Exception;

namespace App.Droid.CasasDecimais;
public class CampoDecimal : Java.Lang.Object, ITextWatcher, INoCopySpan
{
    private readonly CamposEnum _campo;
    private readonly EditText _editText;
    private readonly Context _context;

    private string _valorAtual;

    /// <summary>
    /// Holds only the characters inserted by the current edit, not the whole new text.
    /// </summary>
    private string _caracteresInformados;

    private int _posicao;

    private int _tamanho;

    /// <summary>
    /// True only while AtribuirNovoTexto writes the masked text, so the watcher ignores the change
    /// events it causes itself.
    /// </summary>
    private bool _ignorar;

    private Action<CamposEnum> _callback;
    public CampoDecimal(CamposEnum campo, EditText editText, Context context, Action<CamposEnum> callback = null)
    {
        _campo = campo;
        _editText = editText;
        _context = context;
        _callback = callback;
    }

    public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
    {
        if (_ignorar)
            return;

        // The text and range are saved before the change so the mask can rebuild from the previous
        // value.
        _valorAtual = s.ToString();

        _posicao = start;
        _tamanho = count;
    }

    public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
    {
        if (_ignorar)
            return;

        var repTexto = s.ToString();
        // For example, typing "5" after "12" gives start 2 and count 1, so Substring(2, 1) yields
        // "5".
        _caracteresInformados = repTexto.Substring(_posicao, count);
        AtribuirNovoTexto();
        _callback?.Invoke(_campo);
    }

    private void AtribuirNovoTexto()
    {
        try
        {
            _ignorar = true;

            var novoTexto = AplicarMascara.Executar(
                _campo,
                _valorAtual,
                _caracteresInformados,
                _posicao,
                _tamanho
            );

            // The caret goes to the end, because the masked text can differ in length from what
            // the user typed.
            _editText.Text = novoTexto;
            _editText.SetSelection(novoTexto.Length);
        }
        catch (System.Exception ex)
        {
            var erro = new CampoDecimalException("Falha ao aplicar máscara decimal", ex);
            DevLogGateway.LogarErro(erro);
        }
        finally
        {
            // Cleared in finally so that a failed mask does not leave the watcher permanently
            // disabled.
            _ignorar = false;
        }
    }

    private class CampoDecimalException : System.Exception
    {
        public CampoDecimalException(string mensagem, Java.Lang.Exception innerException) : base(mensagem,
            innerException)
        {
        }

        public CampoDecimalException(string mensagem) : base(mensagem)
        {
        }

        public CampoDecimalException(string mensagem, System.Exception innerException) : base(mensagem,
            innerException)
        {
        }
    }

    public void AfterTextChanged(IEditable s)
    {
    }
}
