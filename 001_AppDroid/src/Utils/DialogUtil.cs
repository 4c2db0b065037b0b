/*
 * Wraps MessageDialog in three calls: a message dialog whose single "Fechar" button dismisses the
 * dialog it is given, a progress-type dialog with no buttons, and a close call that forwards to
 * MessageDialog.EncerrarNotificacao.
 */
using System.Collections.Generic;
using Android.Content;
using App.Droid.Utils.Componentes;
using static App.Droid.Utils.Componentes.MessageDialog;

namespace App.Droid.Utils;

public static class DialogUtil
{
    public static void ExibirDialogComBotaoFechar(Context context, string titulo, string mensagem)
    {
        var closeButton = new ButtonConfig(
            id: Resource.Id.btn__action,
            text: "Fechar",
            onClick: (dialog) => dialog.Dismiss());

        var notificationBodyDialog = new NotificationConfigBody(
            titulo: titulo,
            mensagem: mensagem,
            buttonConfigs: new List<ButtonConfig> { closeButton }
        );

        MessageDialog.ExibirNotificacao(context, notificationBodyDialog);
    }

    public static void ExibirDialogComProgresso(Context context, string titulo, string mensagem)
    {
        // An empty button list is passed rather than null, and TipoDeDialog.Progresso is the only
        // thing that sets this variant apart from the button dialog above.
        var notificationBodyDialog = new NotificationConfigBody(
            titulo: titulo,
            mensagem: mensagem,
            buttonConfigs: new List<ButtonConfig>(),
            tipoDeDialog: TipoDeDialog.Progresso
        );

        MessageDialog.ExibirNotificacao(context, notificationBodyDialog);
    }

    /// <summary>
    /// Takes no context, so which dialog is closed is decided inside MessageDialog; the progress
    /// dialog has no button, so this is how it is removed.
    /// </summary>
    public static void EncerrarDialog()
    {
        MessageDialog.EncerrarNotificacao();
    }
}
