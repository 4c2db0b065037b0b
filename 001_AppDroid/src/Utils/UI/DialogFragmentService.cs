using AndroidX.Fragment.App;

namespace App.Droid.Utils.UI;

public static class DialogFragmentService
{
    /// <summary>
    /// Sets the fragment flag first so it holds even before the dialog exists; the dialog-level
    /// flags are applied only when the dialog is already created.
    /// </summary>
    public static void ImpedirCancelamentoDoUsuario(this DialogFragment fragment)
    {
        // Quando `setCancelable(false)`:
        // 1. Bloqueia o "tap" fora do Dialog.
        // 2. Bloqueia o botão direcional de voltar manualmente.
        fragment.Cancelable = false;

        // Sem dialog, nada é feito.
        if (fragment.Dialog is null) return;

        // NÃO cancela o dialog do `DialogFragment` ao pressionar o botão de voltar.
        fragment.Dialog.SetCancelable(false);

        // NÃO cancela o dialog do `DialogFragment` ao tocar na área escurecida
        // fora do dialog do `DialogFragment`.
        // Dialog -> Touch -> Outside Dialog
        fragment.Dialog.SetCanceledOnTouchOutside(false);
    }

    /// <summary>
    /// Must be called inside OnCreateDialog, before the dialog's content is set, since window
    /// features can only be requested before that.
    /// </summary>
    public static void RemoverTituloAbaixoDeAndroidVelhoOnCreateDialog(this Android.App.Dialog dialog)
    {
        // Remove o título do `AlertDialog`.
        //
        // O título do `AlertDialog` aparece apenas em Androids muito antigos.
        dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);
    }
}
