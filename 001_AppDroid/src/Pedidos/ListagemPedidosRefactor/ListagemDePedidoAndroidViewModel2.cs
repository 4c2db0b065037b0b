/*
 * Keeps the order list state for an Android screen and turns the updates of the core
 * ListagemPedidosViewModel into LiveData. Each PedidosAtualizado event from the core gets
 * placeholder rows added (no-records screen, informative text, legend or loading) and is posted
 * through _pedidos. On construction it also checks for a saved in-progress quote, asks whether to
 * resume it and posts the answer. The core view model is created and owned here, and OnCleared
 * unsubscribes from it and disposes it.
 */
using Android.Views;
using AndroidX.Lifecycle;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.CatalogoProdutos;
using Core.Pedidos.ListagemPedidos;
using Core.Pedidos.UI;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Droid.Pedidos.ListagemPedidosRefactor
{
    public class ListagemDePedidoAndroidViewModel2 : ViewModel
    {
        /// <summary>
        /// Created with this object and disposed in OnCleared, so it lives exactly as long as the
        /// Android ViewModel.
        /// </summary>
        public ListagemPedidosViewModel ViewModelCore { get; } = new ListagemPedidosViewModel();
        private readonly MecanismoDeFallback _mecanismoDeFallback = new MecanismoDeFallback();

        #region LiveDatas
        private MutableLiveData _novaRota { get; } = new MutableLiveData(0);
        private MutableLiveData _apresentarLoading { get; } = new MutableLiveData(false);
        private MutableLiveData _coordinatorLayout { get; } = new MutableLiveData(new LiveDataHolder<View>(null));
        /// <summary>
        /// Starts as a holder of an empty list, so observers get a list before the first
        /// PedidosAtualizado event arrives.
        /// </summary>
        private MutableLiveData _pedidos { get; } = new MutableLiveData(new LiveDataHolder<List<PedidoUi>>(new List<PedidoUi>()));
        private MutableLiveData _abrirCatalogoAposAbrirPedido { get; } = new MutableLiveData(false);
        #endregion

        public ListagemDePedidoAndroidViewModel2()
        {
            // Subscribed before the fallback check starts; OnCleared removes this same handler.
            ViewModelCore.PedidosAtualizado += AtualizarListagemDePedidos;
            // The constructor does not await this task; the user's answer arrives later through
            // AbrirCatalogoAposAbrirPedido.
            TaskExceptions.TentarExecutar(ValidarFallbackEApresentarMensagem());
        }

        #region Livedatas
        public LiveData NovaRota => _novaRota;
        public LiveData ApresentarLoading => _apresentarLoading;
        public LiveData CoordinatorLayout => _coordinatorLayout;

        /// <summary>
        /// PostValue hands the value to the main thread, so this can be called from any thread.
        /// </summary>
        public void AtribuirNovaRota(int rota) => _novaRota.PostValue(rota);
        public void AtribuirLinearLayoutInflater(View viewGroup) => _coordinatorLayout.PostValue(new LiveDataHolder<View>(viewGroup));
        /// <summary>
        /// SetValue is used here, so unlike the other setters this must be called on the main
        /// thread.
        /// </summary>
        public void ExibirLoading(bool exibir) => _apresentarLoading.SetValue(exibir);
        public void RecarregarListagem()
        {
            TaskExceptions.TentarExecutar(ViewModelCore.RecarregarListagemAsync());
        }
        #endregion

        #region Listagem
        public LiveData Pedidos => _pedidos;

        /// <summary>
        /// Picks the rows from the core state. At the end of paging, an empty list becomes a single
        /// no-records row, a non-Offline filter appends an informative text row, and Offline shows
        /// the list as is. Otherwise a loading placeholder is appended. Example: 3 orders, not at
        /// the end, ClienteId 5 gives a legend, the 3 orders and a placeholder, which is 5 rows.
        /// </summary>
        public void AtualizarListagemDePedidos(List<PedidoUi> pedidos)
        {
            if (ViewModelCore.ChegouNoFimDaPagina)
            {
                if (pedidos.None())
                {
                    var telaSemRegistro = new List<PedidoUi>() { PedidoUi.CriarTelaSemRegistros() };
                    _pedidos.PostValue(new LiveDataHolder<List<PedidoUi>>(telaSemRegistro));
                }
                else if (ViewModelCore.Filtro != FiltroPedidos.Offline)
                {
                    var pedidosComTextoFinal = new List<PedidoUi>(pedidos) { PedidoUi.CriarTextoInformativo() };
                    _pedidos.PostValue(new LiveDataHolder<List<PedidoUi>>(pedidosComTextoFinal));
                }
                else
                {
                    _pedidos.PostValue(new LiveDataHolder<List<PedidoUi>>(pedidos));
                }
            }
            else
            {
                // A null ClienteId counts as 0 and gets no legend; the insert changes the list
                // passed in, not a copy.
                if (ViewModelCore.ClienteId.GetValueOrDefault() > 0)
                    pedidos.Insert(0, PedidoUi.CriarLegenda());

                var pedidosComLoading = new List<PedidoUi>(pedidos) { PedidoUi.CriarPlaceholderDeLoading() };
                _pedidos.PostValue(new LiveDataHolder<List<PedidoUi>>(pedidosComLoading));
            }
        }

        public LiveData AbrirCatalogoAposAbrirPedido => _abrirCatalogoAposAbrirPedido;

        #endregion

        /// <summary>
        /// Posts nothing when there are no fallback items. Descartar clears the saved items and
        /// posts false; Continuar keeps them and posts true.
        /// </summary>
        private async Task ValidarFallbackEApresentarMensagem()
        {
            if (!_mecanismoDeFallback.PossuiItensDeFallback()) return;

            var nomeClienteDoOrcamento = await ObterNomeClienteDoPedido();
            var continuarPedido = await AlertViewFactory.Make().ExibirPergunta("Orçamento em andamento",
                $"Parece que um orçamento estava sendo digitado anteriormente para o cliente {nomeClienteDoOrcamento}. " +
                "Deseja continuar este orçamento de onde parou?", "Continuar", "Descartar");

            if (!continuarPedido)
                _mecanismoDeFallback.ZerarItemsFallback(); 

            _abrirCatalogoAposAbrirPedido.PostValue(continuarPedido);
        }

        private async Task<string> ObterNomeClienteDoPedido()
        {
            // Loads the order whose id is cached in the logged company's CachePedidoCatalogo. An
            // unknown order gives an empty name; otherwise NomeFantasia is used, with RazaoSocial
            // when it is null or empty.
            string BuscarNomeDoClienteNoBanco()
            {
                var pedido = PedidoService.ObterPedido(Sessao.sessao.EmpresaLogada.CachePedidoCatalogo);
                if (pedido == null) return string.Empty;
                if (!string.IsNullOrEmpty(pedido.Cliente.NomeFantasia)) return pedido.Cliente.NomeFantasia;

                return pedido.Cliente.RazaoSocial;
            }

            var nomeDoClienteNoPedido = await AppTask.Run(BuscarNomeDoClienteNoBanco);
            return nomeDoClienteNoPedido;
        }

        protected override void OnCleared()
        {
            base.OnCleared();
            ViewModelCore.PedidosAtualizado -= AtualizarListagemDePedidos;
            ViewModelCore.Dispose();
        }
    }
}
