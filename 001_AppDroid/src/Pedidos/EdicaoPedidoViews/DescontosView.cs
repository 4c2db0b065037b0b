/*
 * Controls the discounts-and-surcharges button on the order screen. The order and the represented
 * company are read through the supplied delegates on each check, so permissions reflect current
 * data. Three permissions are checked: salesperson discount, salesperson surcharge, and policy
 * discount rules for the order. VerificarExibicaoDoBotaoDeDescontoEAcrescimoAsync enables or greys
 * the button and mirrors that state to an optional extra view. A click opens the only available
 * flow directly, or offers a dialog when both flows apply. Each flow is launched through the
 * supplied launcher with the order's ID.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Pedidos.LimiteDeDesconto;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.Factories;
using Core.Representadas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlertDialog = Android.App.AlertDialog;

namespace App.Droid.Pedidos.EdicaoPedidoViews
{
    public class DescontosView
    {
        private readonly Activity _activity;
        /// <summary>
        /// Every flow's Intent or activity start goes through this delegate, so the caller decides
        /// how screens are launched.
        /// </summary>
        private readonly Action<Intent> _launcher;
        private readonly Func<Core.Pedidos.Pedido> _obterPedido;
        private readonly Func<Representada> _obterRepresentada;
        private View _viewExtraDeDescontoEAcrescimo;
        
        
        /// <summary>
        /// Null when no order was available at construction and none has been seen since;
        /// VendedorPodeDarAcrescimoAsync then returns false.
        /// </summary>
        private PermiteAdicionarAcrescimoUseCase _permiteAdicionarAcrescimoUseCase;
        private readonly VerificarLimiteDeDescontoZeradoUsecase _verificarLimiteDeDescontoZeradoUsecase;

        /// <summary>
        /// The surcharge use case is built from the current order whenever an order is available; without
        /// it, surcharges are treated as not allowed.
        /// </summary>
        private DescontosView(Activity activity, Action<Intent> launcher, Button botaoDescontosEAcrescimosEAcrescimos, Func<Core.Pedidos.Pedido> obterPedido, Func<Representada> obterRepresentada)
        {
            _obterPedido = obterPedido;
            _obterRepresentada = obterRepresentada;
            _activity = activity;
            _launcher = launcher;
            BotaoDescontosEAcrescimos = botaoDescontosEAcrescimosEAcrescimos;

            var pedido = _obterPedido?.Invoke();

            if (pedido != null)
                _permiteAdicionarAcrescimoUseCase = PermiteAdicionarAcrescimoUsecaseFactory.Make(pedido.RepresentadaID, Sessao.sessao.ColaboradorId, Sessao.sessao.EmpresaLogada.ID);

            // Built once for the logged-in company, unlike the surcharge use case, which is
            // rebuilt per check.
            _verificarLimiteDeDescontoZeradoUsecase = VerificarLimiteDeDescontoZeradoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
        }

        private async Task<bool> VendedorPodeDarAcrescimoAsync()
        {
            var pedidoAtual = _obterPedido?.Invoke();
            // Rebuilt on every call so a change to the order's RepresentadaID is picked up;
            // otherwise the previous instance is reused.
            if (pedidoAtual != null)
                _permiteAdicionarAcrescimoUseCase = PermiteAdicionarAcrescimoUsecaseFactory.Make(pedidoAtual.RepresentadaID, Sessao.sessao.ColaboradorId, Sessao.sessao.EmpresaLogada.ID);

            if (_permiteAdicionarAcrescimoUseCase is null) 
                return false;
            
            return await _permiteAdicionarAcrescimoUseCase.ExecutarAsync();
        }

        public Button BotaoDescontosEAcrescimos { get; }
        
        public static DescontosView MakeFromEdicaoPedido(Activity activity, Action<Intent> launcher, Func<Core.Pedidos.Pedido> obterPedido, Func<Representada> obterRepresentada)
        {
            var botao = activity.FindViewById<Button>(Resource.Id.edicaoPedidosEditarDescontoEAcrescimosButton);
            return new DescontosView(activity, launcher, botao, obterPedido, obterRepresentada);
        }
        
        public async Task BotaoDescontosEAcrescimosClicado()
        {
            var fluxosDeDesconto = new List<Action>();

            // The salesperson flow is added before the policy flow. With none, nothing happens;
            // with one, it runs directly. For example, surcharge-only permission and no policy
            // rules open the salesperson screen at once.
            if (await VendedorPodeEditarDescontosOuAcrescimos())
            {
                fluxosDeDesconto.Add(ApresentarDescontosEAcrescimosDoVendedor);
            }

            if (await PedidoPossuiDescontosEditaveisDePoliticaAsync())
            {
                fluxosDeDesconto.Add(ApresentarDescontosDePolitica);
            }

            if (!fluxosDeDesconto.Any()) return;
            
            if (fluxosDeDesconto.Count == 1)
            {
                fluxosDeDesconto.Single().Invoke();
                return;
            }
            
            // The cast throws InvalidCastException when the activity is not an AppCompatActivity.
            var descontosEmLote = Politicas.DescontosEmLote.DescontosEmLoteDialog.Apresentar((AndroidX.AppCompat.App.AppCompatActivity)_activity);

            descontosEmLote.DescontosDoVendedorClick += (o, args) =>
            {
                ApresentarDescontosEAcrescimosDoVendedor();
            };

            descontosEmLote.DescontosDePoliticaComercialClick += (o, args) =>
            {
                ApresentarDescontosDePolitica();
            };

            descontosEmLote.CancelarEdicaoClick += (o, args) =>
            {
                // Cancel only sets the button enabled again; no screen is launched.
                BotaoDescontosEAcrescimos.Enabled = true;
            };
        }

        async Task<bool> VendedorPodeEditarDescontosOuAcrescimos()
        {
            // Surcharge permission is queried only when discount permission is false.
            var podeEditarDescontos = await VendedorPodeDarDescontoAsync();
            if (!podeEditarDescontos)
                podeEditarDescontos = await VendedorPodeDarAcrescimoAsync();

            return podeEditarDescontos;
        }

        public async Task VerificarExibicaoDoBotaoDeDescontoEAcrescimoAsync()
        {
            var deveExibirDescontoEAcrescimo = await DeveExibirOBotaoDeDescontoEAcrescimo();
            RenderizarExibicaoDoBotaoDeDescontoEAcrescimo(deveExibirDescontoEAcrescimo);
        }
        
        private void RenderizarExibicaoDoBotaoDeDescontoEAcrescimo(bool deveExibirDescontosEAcrescimos)
        {
            BotaoDescontosEAcrescimos.Enabled = deveExibirDescontosEAcrescimos;
            BotaoDescontosEAcrescimos.Focusable = deveExibirDescontosEAcrescimos;
            
            // The disabled state is shown only by the grey text colour; the button keeps its
            // visibility.
            var corDoTexto = deveExibirDescontosEAcrescimos 
                ? Color.Black
                : Color.ParseColor("#9D9D9D");
            
            BotaoDescontosEAcrescimos.SetTextColor(corDoTexto);
            
            ReplicarExibicaoParaViewExtraDeDescontoEAcrescimo(deveExibirDescontosEAcrescimos);
        }

        private async Task<bool> DeveExibirOBotaoDeDescontoEAcrescimo()
        {
            // The three permission queries run before the order checks below, and those checks can
            // still force false. For example, an online order hides the button whatever the
            // permissions are.
            var pedido = _obterPedido.Invoke();
            var vendedorPodeDarDesconto = await VendedorPodeDarDescontoAsync();
            var vendedorPodeDarAcrescimo = await VendedorPodeDarAcrescimoAsync();
            var pedidoPossuiDescontosEditaveisDePolitica = await PedidoPossuiDescontosEditaveisDePoliticaAsync();
            var pedidoPossuiDescontosEditaveis = vendedorPodeDarDesconto || pedidoPossuiDescontosEditaveisDePolitica;
            var pedidoPossuiItens = !pedido.Itens.None();

            // To show the button, both ids must be positive, the order must not be online and it
            // must have items. Any one of the three permissions then suffices.
            var hasValidClientAndRepresentada = pedido.ClienteID > 0 && pedido.RepresentadaID > 0;
            if (!hasValidClientAndRepresentada
               || pedido.IsOnline
               || !pedidoPossuiItens)
                return false;

            return pedidoPossuiDescontosEditaveis || vendedorPodeDarAcrescimo;
        }

        public void GerenciarViewExtraDeDescontoEAcrescimo(View descontoEAcrescimoView)
        {
            _viewExtraDeDescontoEAcrescimo = descontoEAcrescimoView;
            // A newly attached extra view immediately copies the button's current Enabled state.
            ReplicarExibicaoParaViewExtraDeDescontoEAcrescimo(BotaoDescontosEAcrescimos.Enabled);
        }

        private void ReplicarExibicaoParaViewExtraDeDescontoEAcrescimo(bool deveExibirDescontosEAcrescimos)
        {
            if (_viewExtraDeDescontoEAcrescimo is null) return;
            
            _viewExtraDeDescontoEAcrescimo.Enabled = deveExibirDescontosEAcrescimos;
            _viewExtraDeDescontoEAcrescimo.Focusable = deveExibirDescontosEAcrescimos;
            // Invisible keeps the extra view's space in the layout, unlike Gone.
            _viewExtraDeDescontoEAcrescimo.Visibility = deveExibirDescontosEAcrescimos ? ViewStates.Visible : ViewStates.Invisible;
        }
        
        async Task<bool> VendedorPodeDarDescontoAsync()
        {
            // A null delegate, a null company or an ID of 0 or less makes the lifted comparison
            // false, so the salesperson gets no discount permission.
            var representadaValida = _obterRepresentada?.Invoke()?.ID > 0;

            if (!representadaValida) return false;
            
            // Discount is allowed when the use case reports that the limit is not zeroed; the
            // company is read from the delegate a second time here.
            var aplicativoEhEmpresarial = !(await _verificarLimiteDeDescontoZeradoUsecase.ExecutarAsync(_obterRepresentada.Invoke().ID, Core.Infraestrutura.Utils.Sessao.sessao.ColaboradorId));

            return aplicativoEhEmpresarial;
        }

        void ApresentarDescontosEAcrescimosDoVendedor()
        {
            var descontosEAcrescimosEmLoteActivity = new Intent(_activity, typeof(Droid.Pedidos.DescontosEAcrescimosEmLote.DescontosEAcrescimosEmLoteActivity));
            // The order's ID travels in the "RegistroID" extra.
            descontosEAcrescimosEmLoteActivity.PutExtra("RegistroID", _obterPedido().ID);
            _launcher(descontosEAcrescimosEmLoteActivity);
        }
        
        void ApresentarDescontosDePolitica()
        {
            Politicas.DescontosEmLote.PoliticaDescontosLoteActivity.Apresentar(_activity, _launcher, _obterPedido().ID);
        }
        
        async Task<bool> PedidoPossuiDescontosEditaveisDePoliticaAsync()
        {
            // Any rule returned for the current order makes the policy discount flow available.
            var politicas = await ObterRegrasParaDescontoEmLoteFactory.Make().ExecutarAsync(_obterPedido());

            return politicas.Any();
        }
    }
}
