/*
 * Drives the salesperson field on the order editing screen. Make finds the views, loads the
 * salespeople available for the order's client into a view model, and builds the SelectView only
 * when the view model reports that the collaborator leads some team; otherwise it hides the
 * layout. It then assigns an initial salesperson. Every assignment, from the picker or internal,
 * passes a flex-balance validation before the order's CriadorID changes and VendedorSelecionado
 * fires. A rejected change shows a dialog and reselects the current creator.
 */
using System;
using System.Linq;
using App.Droid.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using AndroidX.RecyclerView.Widget;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura;
using AppCompatTextView = AndroidX.AppCompat.Widget.AppCompatTextView;
using Core.Colaboradores;
using Android.Widget;
using Core.Pedidos;
using Core.SaldoFlex.Usecases;
using System.Threading.Tasks;
using App.Droid.Utils;

namespace App.Droid.Pedidos.EdicaoPedidoViews
{
    public class CampoSelecionarVendedorDisponivelView
    {
        private readonly EdicaoPedido _activity;
        private Pedido _pedido;
        private SelectView _selectView;
        public AppCompatAutoCompleteTextView AutoCompleteView { get; private set; }
        public LinearLayout SelecionarVendedorLayout { get; set; }
        private VendedorDisponivelParaOPedidoSelectViewModel _viewModel;

        private CampoSelecionarVendedorDisponivelView(EdicaoPedido activity, Pedido pedido)
        {
            _activity = activity;
            _pedido = pedido;
            _viewModel = new VendedorDisponivelParaOPedidoSelectViewModel();
        }

        private void ObterViews()
        {
            AutoCompleteView = _activity.FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.selecionarVendedorCampoSelect);
            SelecionarVendedorLayout = _activity.FindViewById<LinearLayout>(Resource.Id.selecionarVendedorLayout);
        }

        /// <summary>
        /// The order of steps matters. The views must exist before CriaCampoVendedoresDisponiveis
        /// can hide the layout, and the view model must be filled before both the team check and
        /// the initial assignment read its items.
        /// </summary>
        public static CampoSelecionarVendedorDisponivelView Make(EdicaoPedido activity, Pedido pedido)
        {
            var campoVendedor = new CampoSelecionarVendedorDisponivelView(activity, pedido);
            campoVendedor.ObterViews();
            campoVendedor.ObterVendedoresDisponiveisParaOClienteSelecionado(pedido.ClienteID);
            campoVendedor.CriaCampoVendedoresDisponiveis();
            campoVendedor.ObterVendedorJaExistenteNoPedido();
            return campoVendedor;
        }

        private void ObterVendedoresDisponiveisParaOClienteSelecionado(int clienteID)
        {
            _viewModel.AdicionaNoSelectViewOsVendedoresDisponiveisParaOCliente(clienteID);
        }

        public void AtualizarVendedoresNaSelectView(int clienteID)
        {
            // A fresh view model replaces the old one. When the field was hidden, _selectView is
            // null, so only the view model is updated before the salesperson is reassigned.
            _viewModel = new VendedorDisponivelParaOPedidoSelectViewModel();
            ObterVendedoresDisponiveisParaOClienteSelecionado(clienteID);
            if (_selectView != null)
            {
                _selectView.AtribuirViewModel(_viewModel);
            }
            ObterVendedorJaExistenteNoPedido();
        }

        private void ObterVendedorJaExistenteNoPedido()
        {
            // True when the order has no creator or its creator is not among the available
            // salespeople; in that case the logged-in collaborator is assigned. For example,
            // creator 12 missing from the list gives the session collaborator.
            if (PedidoNaoTemDonoOuColaboradorLogadoEhDonoDoPedido())
            {
                var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
                AtribuirVendedor(Sessao.sessao.ColaboradorId, colaborador.Nome);
                return;
            }

            // The existing creator is reassigned, so it still passes the flex-balance validation
            // and the event.
            AtribuirVendedor(_pedido.CriadorID, string.Empty);
        }

        private bool PedidoNaoTemDonoOuColaboradorLogadoEhDonoDoPedido()
        {
            // The check reads _viewModel.Itens, so it depends on the available salespeople having
            // been loaded first.
            return _pedido.CriadorID == 0 || !_viewModel.Itens.Any(vendedor => vendedor.Id == _pedido.CriadorID);
        }

        private void CriaCampoVendedoresDisponiveis()
        {
            if (!_viewModel.ColaboradorEhResponsavelPorAlgumaEquipe())
            {
                OcultarCampoVendedores();
                return;
            }

            // AtribuirVendedor is passed as the callback, so choices made in the picker follow the
            // same validated path as internal assignments.
            _selectView = new SelectView(_viewModel, AutoCompleteView, _activity, AtribuirVendedor);
        }

        private void OcultarCampoVendedores()
        {
            SelecionarVendedorLayout.Visibility = Android.Views.ViewStates.Gone;
        }

        public event EventHandler<VendedorSelecionadoEventArgs> VendedorSelecionado;
        private void AtribuirVendedor(int colaboradorID, string nomeColaboradorSelecionado)
        {
            // The async assignment is handed to TaskExceptions.TentarExecutar instead of being
            // awaited by this method.
            TaskExceptions.TentarExecutar(AtribuirVendedorAsync(colaboradorID, nomeColaboradorSelecionado));
        }

        private async Task AtribuirVendedorAsync(int colaboradorID, string nomeColaboradorSelecionado)
        {
            // The validation runs through Task.Run. Only a Valido result changes CriadorID,
            // updates the view model's selection and raises the event.
            var resultado = await Task.Run(() => ValidarSaldoFlexNaTrocaDeVendedorUseCase.Executar(_pedido.ID, colaboradorID));

            if (resultado == ValidarSaldoFlexNaTrocaDeVendedorUseCase.Resultado.Valido)
            {
                _pedido.CriadorID = colaboradorID;
                _viewModel.SelecionarItem(colaboradorID);
                VendedorSelecionado?.Invoke(this, new VendedorSelecionadoEventArgs(colaboradorID));
                return;
            }

            // On rejection, the message is built from the result and the dialog is posted to the
            // UI thread. Reselecting CriadorID, which was left unchanged, moves the picker back to
            // the previous salesperson.
            var mensagem = ObterMensagemDeAoTrocarVendedorDoPedidoUseCase.Executar(_pedido, colaboradorID, resultado);

            _activity.RunOnUiThread(() =>
            {
                new CustomDialog(_activity, TipoDialog.Ok, "Saldo flex insuficiente", mensagem).Show();
            });
            _viewModel.SelecionarItem(_pedido.CriadorID);
        }

        /// <summary>
        /// Keeps the field and the view model on the same order instance, so later validations use
        /// the new order's ID.
        /// </summary>
        public void AtualizarInstanciaDoPedido(Pedido pedido)
        {
            _pedido = pedido;
            _viewModel.AtribuirAoPedido(pedido);
        }

        public void NotificarCarregarDados(Pedido pedido)
        {
            _viewModel.ObterDoPedido(pedido);
        }
    }

    /// <summary>
    /// Carries the id of a salesperson whose assignment passed validation.
    /// </summary>
    public class VendedorSelecionadoEventArgs
    {
        public int VendedorSelecionadoId { get; }

        public VendedorSelecionadoEventArgs(int vendedorSelecionadoId)
        {
            VendedorSelecionadoId = vendedorSelecionadoId;
        }
    }
}
