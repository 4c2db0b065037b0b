/*
 * Drives the create-order action: a busy flag blocks repeated taps, then the check-in step runs
 * when the controller says it is required. The order is then created and its ID is announced
 * through PedidoCriado. The order is linked to the active check-in's attendance only when the
 * check-in feature is available, a check-in is open and it belongs to the client on display;
 * otherwise a plain order is created. Set the displayed client with AtribuirClienteEmExibicao
 * first, since it defaults to 0.
 */
using System;
using System.Threading.Tasks;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.Criacao
{
    public class CriarPedidoViewModel
    {
        private readonly CriarPedidoController _controller;
        private bool _isBusy;
        private int _clienteEmExibicaoId;

        public CriarPedidoViewModel()
            : this(new CriarPedidoController()) { }

        public event Action<bool> IsBusyAtualizado;
        public event Action<int> PedidoCriado;
        public event Action<bool> AtualizouEhVisivel;

        /// <summary>
        /// Starts as a completed task, so awaiting it before any other value is set returns at
        /// once.
        /// </summary>
        public Task VerificarEInvocarCheckOutTask { get; private set; } = Task.CompletedTask;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                // Raised on every set, even when the value does not change, so views can redraw
                // the busy state.
                IsBusyAtualizado?.Invoke(value);
            }
        }

        private bool _ehVisivel = true;

        public bool EhVisivel
        {
            get => _ehVisivel;
            set
            {
                _ehVisivel = value;
                AtualizouEhVisivel?.Invoke(_ehVisivel);
            }
        }

        public string Texto { get; } = $"Criar{Environment.NewLine}pedido";

        public CriarPedidoViewModel(CriarPedidoController controller)
        {
            _controller = controller;
        }

        public Task Initialization { get; } = Task.CompletedTask;

        public void AtribuirClienteEmExibicao(int clienteId)
        {
            _clienteEmExibicaoId = clienteId;
        }

        public async Task NotificarIntencaoDeCriarPedido(IDialogView dialog, CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            // A second tap while a creation is still running returns without doing anything.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                // A false result means the displayed client did not end up in check-in, so no
                // order is created.
                if(!await ValidarCheckIn(dialog, checkInCheckOutViewModel))
                {
                    return;
                }

                var pedidoId = await CriarPedidoAsync(checkInCheckOutViewModel);

                InvocarPedidoCriado(pedidoId);
            }
            catch (Exception ex)
            {
                // Failures, including a missing active check-in, are logged and shown in the
                // dialog rather than rethrown.
                DevLogGateway.LogarErro(ex);
                await IDialogViewNotificarExcecao.NotificarExcecao(dialog, ex);
            }
            finally
            {
                // Runs on every exit path, including the early return after a failed check-in.
                IsBusy = false;
            }
        }

        private async Task<int> CriarPedidoAsync(CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            if (await DeveVincularPedidoAoAtendimentoAsync(checkInCheckOutViewModel))
            {
                return await CriarPedidoEVincularAtendimentoAsync(checkInCheckOutViewModel);
            }

            return await _controller.CriarPedidoAsync(_clienteEmExibicaoId);
        }

        private async Task<int> CriarPedidoEVincularAtendimentoAsync(CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            var checkInId = checkInCheckOutViewModel.ObterCheckInAtivo();

            if(!checkInId.HasValue)
            {
                // Reached when a check-in is reported open but no active check-in ID is found; the
                // message ends up in the error dialog.
                throw new Exception("Não foi encontrado um Check-In válido para vincular ao Pedido");
            }

            return await _controller.CriarPedidoEVincularAtendimentoAsync(_clienteEmExibicaoId, checkInId.Value);
        }

        private async Task<bool> DeveVincularPedidoAoAtendimentoAsync(CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            // Each failed condition falls back to a plain order; for example, client 9 on display
            // while client 7 is checked in gives false.
            if (!await _controller.PossuiAcessoAoRecursoDeCheckInCheckOutAsync())
            {
                return false;
            }

            if (!checkInCheckOutViewModel.IsCheckedIn)
            {
                return false;
            }

            if (ClienteEmExibicaoEhDiferenteDoCheckIn(checkInCheckOutViewModel))
            {
                return false;
            }

            return true;
        }

        private bool ClienteEmExibicaoEhDiferenteDoCheckIn(CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            return _clienteEmExibicaoId != checkInCheckOutViewModel.ClienteEmCheckInId;
        }

        private async Task<bool> ValidarCheckIn(IDialogView dialog, CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            // When no check-in is required, the order goes ahead without any dialog.
            if (!await _controller.DeveFazerCheckInParaIniciarPedido())
            {
                return true;
            }

            // The presenter is told whether another client is already checked in, so its dialog
            // can reflect that.
            var presenter = new CriarPedidoCheckInCheckOutDialogPresenter(dialog, checkInCheckOutViewModel.PossuiOutroClienteEmCheckIn);

            await checkInCheckOutViewModel.NotificarIntencaoDeCheckInAsync(presenter);

            // Read after the dialog flow ends; the order proceeds only if the displayed client is
            // checked in by then.
            return checkInCheckOutViewModel.ClienteEmExibicaoJaEstaEmCheckIn;
        }

        public static async Task<CriarPedidoViewModel> CreateAsync()
        {
            return await CreateAsync(new CriarPedidoController());
        }

        public static async Task<CriarPedidoViewModel> CreateAsync(CriarPedidoController controller)
        {
            var viewModel = new CriarPedidoViewModel(controller);
            await viewModel.Initialization;
            return viewModel;
        }

        /// <summary>
        /// Virtual so that a subclass can change how the new order's ID is announced.
        /// </summary>
        protected virtual void InvocarPedidoCriado(int pedidoId)
        {
            PedidoCriado?.Invoke(pedidoId);
        }
    }
}
