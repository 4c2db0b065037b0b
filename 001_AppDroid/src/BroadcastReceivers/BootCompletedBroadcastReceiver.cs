/*
 * Runs when the device finishes booting. It installs the Android device context and copies the
 * company ID of the collaborator now in use into the session. If that ID is non-zero, it
 * reschedules event notifications. Any exception is logged and never leaves the receiver.
 */
using System;
using Android.App;
using Android.Content;
using App.Droid.Agenda.Notificacoes;
using App.Droid.Utils;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;

namespace App.Droid.BroadcastReceivers
{
    [BroadcastReceiver(Exported = true)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class BootCompletedBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                ApplicationEnvironment.DeviceContext = new AndroidDeviceContext(context);
                // An EmpresaID of zero stops the receiver here, so no notifications are scheduled
                // at boot.
                if (AtribuirIdDaEmpresaLogada() == 0)
                    return;

                AlarmeDeEventosService.Make(context, true).AgendarNotificacoes();
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
            }
        }

        private int AtribuirIdDaEmpresaLogada()
        {
            var colaborador = ColaboradorMulticonta.BuscarColaboradorEmUso();
            Sessao.sessao.EmpresaLogada.ID = colaborador.EmpresaID;

            return colaborador.EmpresaID;
        }
    }
}
