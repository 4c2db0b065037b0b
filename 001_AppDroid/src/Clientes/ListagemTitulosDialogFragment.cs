/*
 * Dialog listing a client's titles from the local SQLite gateway, showing due date, value,
 * document number and any observation, with overdue ones colored. The titles are loaded once in
 * OnCreate, and the rows are inflated in OnCreateView. The client ID comes from the constructor on
 * first creation and from the saved state when the system recreates the dialog through the
 * parameterless constructor.
 */
using Core.Clientes.Titulos;
using Core.Infraestrutura.Utils;
using System.Linq;
using App.Droid.Extensions;
using Android.Graphics;
using System;
using Android.Widget;
using Android.OS;
using Android.Views;

namespace App.Droid.Clientes
{
    public class ListagemTitulosDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        private const string Key = "clienteID";
        private int _clienteId;
        private System.Collections.Generic.List<ITituloVencido> _titulos;

        public ListagemTitulosDialogFragment()
        { }

        public ListagemTitulosDialogFragment(int clienteId)
        {
            _clienteId = clienteId;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var titulosGateway = new TitulosGatewaySQLite();
            // Restoring before the query matters: a recreated instance starts with ID 0 and would
            // otherwise query titles for ID 0.
            if (savedInstanceState != null)
            {
                _clienteId = savedInstanceState.GetInt(Key);
            }
            _titulos = titulosGateway.ObterTitulos(_clienteId).ToList();
        }

        public override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            base.OnSaveInstanceState(savedInstanceState);
            // Saves the ID under the same key that OnCreate reads back.
            savedInstanceState.PutInt(Key, _clienteId);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The no-title request has to come before the dialog's content is set, so it runs
            // first.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            var view = inflater.Inflate(Resource.Layout.dialog_listagem_titulos, container, false);

            var layout = view.FindViewById<LinearLayout>(Resource.Id.llayoutTitulosDoCliente);
            view.FindViewById<Button>(Resource.Id.btFecharDialog).Click += delegate
            {
                Dismiss();
            };

            foreach (var titulo in _titulos)
            {
                // Overdue means due strictly before today, so a title due today is shown in normal
                // colors.
                var vencido = titulo.DataVencimento < DateTime.Today;
                var layoutTitulos = inflater.Inflate(Resource.Layout.layout_titulos_item, null);

                var tvDataVencimento = layoutTitulos.FindViewById<TextView>(Resource.Id.tvDataVencimentoTitulo);
                tvDataVencimento.Text = Formatacao.DataSimples(titulo.DataVencimento);

                var tvValorTitulo = layoutTitulos.FindViewById<TextView>(Resource.Id.tvValorTitulo);
                // Valor is converted to decimal for the currency formatter.
                tvValorTitulo.Text = Formatacao.Monetario(Convert.ToDecimal(titulo.Valor));

                if (vencido)
                {
                    var color = Context.ObterCor(Resource.Color.titulo_vencido);
                    tvDataVencimento.SetTextColor(color);
                    tvValorTitulo.SetTextColor(color);
                }

                layoutTitulos.FindViewById<TextView>(Resource.Id.tvNumeroDocumentoTitulo).Text = titulo.NumeroDocumento;

                var tvObservacao = layoutTitulos.FindViewById<TextView>(Resource.Id.tvObservacaoTitulo);
                // A blank observation hides its whole row rather than showing an empty label.
                if (string.IsNullOrWhiteSpace(titulo.Observacao))
                {
                    layoutTitulos.FindViewById<LinearLayout>(Resource.Id.llayoutObservacaoTitulo).Visibility = ViewStates.Gone;
                }
                else
                    tvObservacao.Text = titulo.Observacao;

                layout.AddView(layoutTitulos);
            }
            return view;
        }
    }
}
