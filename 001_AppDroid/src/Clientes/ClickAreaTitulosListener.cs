/*
 * Lets a tap open the dialog listing a client's open titles, first recording a metrics event about
 * it. A tap on the attached view goes through AbrirListaTitulos with a fixed event name, and other
 * code can call AbrirListaTitulos directly with its own name. Disposing clears the activity
 * reference, so the listener must not open the dialog after that.
 */
using System;
using Android.Content;
using Android.Views;
using AndroidX.Fragment.App;
using Core.Clientes.Titulos;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Metricas;
using Core.Metricas.Interfaces;
using App.Droid.Metricas;

namespace App.Droid.Clientes
{
    public class ClickAreaTitulosListener : Java.Lang.Object, View.IOnClickListener, IDisposable
    {
        private FragmentActivity _context;
        private readonly int _clienteId;
        private readonly StatusTitulosAbertosDoCliente? _statusTitulosCliente;
        private readonly IMetricas _metricas;
        private readonly IConexaoInternet _conexaoInternet;

        public ClickAreaTitulosListener(FragmentActivity context, int clienteId, StatusTitulosAbertosDoCliente? statusTitulosCliente = null)
        {
            _context = context;
            _clienteId = clienteId;
            _statusTitulosCliente = statusTitulosCliente;
            _metricas = MetricasAndroidFactory.Make(context);
            _conexaoInternet = new Utils.ConexaoInternet(context);
        }

        void View.IOnClickListener.OnClick(View v)
        {
            AbrirListaTitulos("abriu_titulos_pela_listagem_clientes");
        }

        public void AbrirListaTitulos(string nomeEventoFirebase)
        {
            // The event is recorded before the dialog is shown. It carries the logged company, the
            // status (its default value when none was given) and whether the device is online.
            EventosFirebaseUtils.RegistrarEventosTitulos(
                _metricas, nomeEventoFirebase, Sessao.sessao.EmpresaLogada.ID,
                _statusTitulosCliente.GetValueOrDefault(),
                _conexaoInternet.PossuiConexaoInternet());

            var dialog = new ListagemTitulosDialogFragment(_clienteId);
            dialog.Show(_context.SupportFragmentManager, "dialog_listagem_titulos");
        }

        void IDisposable.Dispose()
        {
            _context = null;
        }
    }
}
