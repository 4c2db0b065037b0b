/*
 * Holds the screen state for toggling check-in and check-out and turns user intents into calls on
 * CheckInCheckOutController. The constructor starts InitializeAsync, which finds out whether a
 * check-in is open and caches its id, client, event and visit. Every toggle first awaits that
 * Initialization task and uses IsBusy to refuse overlapping runs. Each public setter raises its
 * Atualizou event on every assignment, even when the value is unchanged. The backing fields
 * written directly by CheckInAsync, CheckOutAsync and InitializeAsync raise nothing until
 * IsCheckedIn is assigned last, which also recomputes Texto.
 */
using Core.Clientes.Atendimentos.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.Geolocalizacao;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using System;
using System.Threading.Tasks;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public class CheckInCheckOutViewModel : IAsyncInitialization
    {
        /// <summary>
        /// Labels chosen by ObterTextoDeCheckInOuCheckOut; ObterTextoAtualizado lowercases them
        /// before they are shown.
        /// </summary>
        internal const string CheckIn = "Check-In";
        internal const string CheckOut = "Check-Out";

        public event Action NavegarParaConfiguracoesDeGps;
        public event Action NavegarParaConfiguracoesDePermissaoAoLocal;

        public event Action<CarregamentoDialogViewState> AtualizouCarregamentoDialogViewState;
        public event Action<SucessoDialogViewState> AtualizouSucessoDialogViewState;
        public event Action<int?> AtualizouClienteEmCheckInId;
        public event Action<int> AtualizouClienteEmExibicaoId;
        public event Action<bool> AtualizouIsCheckedIn;
        public event Action<bool> AtualizouIsBusy;
        public event Action<bool> AtualizouEhVisivel;
        public event Action<string> AtualizouTexto;

        /// <summary>
        /// Starts as true so the screen shows as busy until InitializeAsync clears it in its
        /// finally block.
        /// </summary>
        private bool _isBusy = true;
        private string _texto = string.Empty;

        public CarregamentoDialogViewState CarregamentoDialogViewState
        {
            get => _carregamentoDialogViewState;
            set { _carregamentoDialogViewState = value; AtualizouCarregamentoDialogViewState?.Invoke(_carregamentoDialogViewState); }
        }

        public SucessoDialogViewState SucessoDialogViewState
        {
            get => _sucessoDialogViewState;
            set { _sucessoDialogViewState = value; AtualizouSucessoDialogViewState?.Invoke(_sucessoDialogViewState); }
        }

        public int? ClienteEmCheckInId
        {
            get => _clienteEmCheckInId;
            set { _clienteEmCheckInId = value; AtualizouClienteEmCheckInId?.Invoke(_clienteEmCheckInId); }
        }

        public int ClienteEmExibicaoId
        {
            get => _clienteEmExibicaoId;
            set { _clienteEmExibicaoId = value; AtualizouClienteEmExibicaoId?.Invoke(_clienteEmExibicaoId); }
        }

        public bool IsCheckedIn
        {
            get => _isCheckedIn;
            set { _isCheckedIn = value; AtualizouIsCheckedIn?.Invoke(_isCheckedIn); }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; AtualizouIsBusy?.Invoke(_isBusy); }
        }

        public bool EhVisivel
        {
            get => _ehVisivel;
            set { _ehVisivel = value; AtualizouEhVisivel?.Invoke(_ehVisivel); }
        }

        public string Texto
        {
            get => _texto;
            set { _texto = value; AtualizouTexto?.Invoke(_texto); }
        }

        /// <summary>
        /// True only when some client holds the check-in and it is not the client on screen; with
        /// no check-in (null) it is false.
        /// </summary>
        public bool PossuiOutroClienteEmCheckIn => _clienteEmCheckInId.HasValue && _clienteEmCheckInId != _clienteEmExibicaoId;
        /// <summary>
        /// Compares an int with an int?, so the result is false whenever no client is checked in.
        /// </summary>
        public bool ClienteEmExibicaoJaEstaEmCheckIn => _clienteEmExibicaoId == _clienteEmCheckInId;

        /// <summary>
        /// Requires an event to have been set for display and an active check-in on that same
        /// event.
        /// </summary>
        public bool EventoEmExibicaoJaEstaEmCheckIn => _eventoEmExibicaoId.HasValue && EventoJaEstaEmCheckIn(_eventoEmExibicaoId.Value);

        public Task Initialization { get; private set; }

        public void AtribuirClienteEmExibicao(int clienteId)
        {
            ClienteEmExibicaoId = clienteId;
        }

        public void AtribuirEventoEmExibicao(int eventoId)
        {
            _eventoEmExibicaoId = eventoId;
        }

        public void NotificarTelaReaberta()
        {
            // Restarts InitializeAsync and replaces Initialization, so the next toggle waits for a
            // fresh reload of the open check-in.
            Initialization = InitializeAsync();
        }

        public bool EventoJaEstaEmCheckIn(int eventoId)
        {
            return IsCheckedIn && eventoId == _eventoEmCheckInId;
        }

        public async Task NotificarIntencaoDeAlternarCheckInCheckOutAsync(IDialogView dialog)
        {
            await NotificarIntencaoDeAlternarCheckInCheckOutAsync(new CheckInCheckOutDialogPresenter(dialog, PossuiOutroClienteEmCheckIn));
        }

        /// <summary>
        /// The order of steps matters: wait for initialization, stop if another toggle is running,
        /// ask for confirmation, then toggle and show the result. An initialization failure is
        /// reported through the dialog and nothing is toggled.
        /// </summary>
        internal async Task NotificarIntencaoDeAlternarCheckInCheckOutAsync(CheckInCheckOutDialogPresenter dialog)
        {
            try
            {
                await Initialization;
            }
            catch (Exception ex)
            {
                await dialog.NotificarExcecao(ex);
                return;
            }

            // This return happens before the try, so a rejected second call leaves IsBusy and the
            // loading state untouched for the run already in progress.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (await dialog.SolicitarConfirmacaoDeCheckInCheckOut(IsCheckedIn) == false)
                    return;

                // Captured before toggling because CheckOutAsync clears _atendimentoEmCheckInId,
                // and the result flow afterwards still needs the visit that was just closed.
                var atendimentoId = _atendimentoEmCheckInId;

                // Receives the pre-toggle IsCheckedIn. The hide and success calls below see the
                // value after the toggle, for example true right after a check-in.
                CarregamentoDialogViewState = dialog.ExibirCarregamento(CarregamentoDialogViewState, IsCheckedIn);

                // The toggle and a two-second span are passed to
                // TaskComAtrasoMinimo.ComAtrasoMinimo and awaited before the loading dialog is
                // hidden.
                await TaskComAtrasoMinimo.ComAtrasoMinimo(AlternarCheckInCheckOutAsync(), TimeSpan.FromSeconds(2));

                CarregamentoDialogViewState = dialog.EsconderCarregamento(CarregamentoDialogViewState, IsCheckedIn);
                SucessoDialogViewState = dialog.ExibirSucesso(SucessoDialogViewState, IsCheckedIn);

                await ExecutarFluxoParaRegistrarResultadoDoAtendimento(atendimentoId);
            }
            catch (Exception ex)
            {
                await TratarExcecaoDeCheckInAsync(ex, dialog);
            }
            finally
            {
                // Runs on every path through the try, including a declined confirmation and a
                // handled exception, so busy is always cleared and the loading dialog hidden
                // again.
                IsBusy = false;
                CarregamentoDialogViewState = dialog.EsconderCarregamento(CarregamentoDialogViewState, _isCheckedIn);
            }
        }

        /// <summary>
        /// Runs only after a check-out (IsCheckedIn is false once the toggle has finished) and only
        /// when a flow was injected. It waits 1500 ms before passing on the captured visit id,
        /// which may be null.
        /// </summary>
        private async Task ExecutarFluxoParaRegistrarResultadoDoAtendimento(int? atendimentoId)
        {
            if (_fluxoParaRegistrarResultadoDoAtendimento == null)
                return;

            if (IsCheckedIn)
                return;

            await Task.Delay(1500);
            await _fluxoParaRegistrarResultadoDoAtendimento.ExecutarAsync(atendimentoId);
        }

        public async Task NotificarIntencaoDeCheckInAsync(IDialogView dialog)
        {
            await NotificarIntencaoDeCheckInAsync(new CheckInCheckOutDialogPresenter(dialog, PossuiOutroClienteEmCheckIn));
        }

        /// <summary>
        /// Checks in the shown client. Nothing happens if that client already holds the check-in.
        /// If another client holds it, a check-out is requested first. A check-in follows only if
        /// none remains, so declining the check-out also skips the check-in.
        /// </summary>
        public async Task NotificarIntencaoDeCheckInAsync(CheckInCheckOutDialogPresenter dialog)
        {
            if (ClienteEmExibicaoJaEstaEmCheckIn)
                return;

            if (PossuiOutroClienteEmCheckIn)
                await NotificarIntencaoDeCheckOutAsync(dialog);

            if (IsCheckedIn == false)
                await NotificarIntencaoDeAlternarCheckInCheckOutAsync(dialog);
        }

        /// <summary>
        /// Any active check-in is checked out first, even one for the same client on another event.
        /// After that check-out _clienteEmCheckInId is null, so NotificarIntencaoDeCheckInAsync
        /// does not stop early.
        /// </summary>
        public async Task NotificarIntencaoDeCheckInParaOEventoAsync(IDialogView dialog)
        {
            if (EventoEmExibicaoJaEstaEmCheckIn)
                return;

            if (IsCheckedIn)
                await NotificarIntencaoDeCheckOutAsync(dialog);

            if (IsCheckedIn == false)
                await NotificarIntencaoDeCheckInAsync(dialog);
        }

        public void NotificarIntencaoDeCheckOut(IDialogView dialog)
        {
            // The returned task is not awaited, so the caller gets no completion or failure signal
            // from this overload.
            NotificarIntencaoDeCheckOutAsync(dialog);
        }

        public async Task NotificarIntencaoDeCheckOutAsync(IDialogView dialog)
        {
            await NotificarIntencaoDeCheckOutAsync(new CheckInCheckOutDialogPresenter(dialog, PossuiOutroClienteEmCheckIn));
        }

        public async Task NotificarIntencaoDeCheckOutAsync(CheckInCheckOutDialogPresenter dialog)
        {
            // Without an active check-in there is nothing to close, so no dialog is shown.
            if (IsCheckedIn == false)
                return;

            await NotificarIntencaoDeAlternarCheckInCheckOutAsync(dialog);
        }

        public int? ObterCheckInAtivo()
        {
            // Zero marks that no check-in is active; both CheckOutAsync and InitializeAsync set it
            // when nothing is open.
            return _checkInAtivoId == 0 ? (int?)null : _checkInAtivoId;
        }

        private async Task AlternarCheckInCheckOutAsync()
        {
            if (IsCheckedIn)
                await CheckOutAsync();
            else
                await CheckInAsync();
        }

        private async Task CheckInAsync()
        {
            // The shown client and event are copied only after the controller returns the new
            // check-in id. IsCheckedIn is set last so the Texto handler sees the updated client.
            _checkInAtivoId = await _controller.FazerCheckInAsync(_clienteEmExibicaoId, _eventoEmExibicaoId);
            _clienteEmCheckInId = _clienteEmExibicaoId;
            _eventoEmCheckInId = _eventoEmExibicaoId;
            _atendimentoEmCheckInId = await _controller.ObterAtendimentoIdAsync(_checkInAtivoId);
            IsCheckedIn = true;
        }

        private async Task CheckOutAsync()
        {
            // Local state is cleared only after the controller call returns, so a failed check-out
            // keeps the check-in active in this view model.
            await _controller.FazerCheckOutAsync(_checkInAtivoId);
            _checkInAtivoId = 0;
            _clienteEmCheckInId = null;
            _eventoEmCheckInId = null;
            _atendimentoEmCheckInId = null;
            IsCheckedIn = false;
        }

        private readonly CheckInCheckOutController _controller;
        private CarregamentoDialogViewState _carregamentoDialogViewState;
        private int _clienteEmExibicaoId;
        private bool _ehVisivel;
        private bool _isCheckedIn;
        private SucessoDialogViewState _sucessoDialogViewState;
        private int _checkInAtivoId;
        private int? _clienteEmCheckInId;
        private int? _eventoEmCheckInId;
        private int? _eventoEmExibicaoId;

        private int? _atendimentoEmCheckInId;
        private readonly FluxoParaRegistrarResultadoDoAtendimento _fluxoParaRegistrarResultadoDoAtendimento;

        public CheckInCheckOutViewModel(CheckInCheckOutController controller,
                                        FluxoParaRegistrarResultadoDoAtendimento fluxoParaRegistrarResultadoDoAtendimento = null)
        {
            _controller = controller;
            _fluxoParaRegistrarResultadoDoAtendimento = fluxoParaRegistrarResultadoDoAtendimento;

            // Computes the first Texto before the handlers are attached; with no check-in it reads
            // as a check-in prompt.
            AtualizarTexto();

            AtualizouClienteEmExibicaoId += (_ => AtualizarTexto());
            AtualizouIsCheckedIn += (_ => AtualizarTexto());

            // Starts loading at once. Make returns without waiting, while MakeAsync awaits this
            // task.
            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            try
            {
                IsBusy = true;

                // Visibility depends only on feature access; the open check-in is loaded either
                // way.
                EhVisivel = await _controller.PossuiAcessoAoRecursoAsync();

                var possuiCheckInEmAberto = await _controller.PossuiCheckInEmAberto();

                if (possuiCheckInEmAberto)
                {
                    // Client, event and visit ids are all derived from the same active check-in
                    // id, with one controller call each.
                    _checkInAtivoId = await _controller.ObterCheckInAtivoAsync();
                    _clienteEmCheckInId = await _controller.ObterClienteIdDoCheckInCheckOut(_checkInAtivoId);
                    _eventoEmCheckInId = await _controller.ObterEventoIdDoCheckInCheckOut(_checkInAtivoId);
                    _atendimentoEmCheckInId = await _controller.ObterAtendimentoIdAsync(_checkInAtivoId);
                }
                else
                {
                    _checkInAtivoId = 0;
                    _clienteEmCheckInId = null;
                    _eventoEmCheckInId = null;
                    _atendimentoEmCheckInId = null;
                }

                // Assigned after the cached ids so that handlers reacting to IsCheckedIn,
                // including the Texto update, see consistent state.
                IsCheckedIn = possuiCheckInEmAberto;
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, leaving Initialization faulted; the toggle
                // path catches it and reports it through the dialog.
                DevLogGateway.LogarErro(ex);
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public static async Task<CheckInCheckOutViewModel> MakeAsync()
        {
            return await MakeAsync(CheckInCheckOutControllerFactory.Make());
        }

        public static async Task<CheckInCheckOutViewModel> MakeAsync(CheckInCheckOutController controller)
        {
            var viewModel = Make(controller);
            await viewModel.Initialization;
            return viewModel;
        }

        public static CheckInCheckOutViewModel Make()
        {
            return Make(CheckInCheckOutControllerFactory.Make());
        }

        public static CheckInCheckOutViewModel Make(CheckInCheckOutController controller)
        {
            return new CheckInCheckOutViewModel(controller);
        }

        private void AtualizarTexto()
        {
            Texto = ObterTextoAtualizado(PossuiOutroClienteEmCheckIn, IsCheckedIn);
        }

        /// <summary>
        /// Example: ObterTextoAtualizado(false, true) returns "Fazer", a newline and "check-out".
        /// When another client holds the check-in, the result is always the check-in text.
        /// </summary>
        public static string ObterTextoAtualizado(bool possuiOutroClienteEmCheckIn, bool checkInEmAberto)
        {
            return "Fazer" + Environment.NewLine + ObterTextoDeCheckInOuCheckOut(possuiOutroClienteEmCheckIn, checkInEmAberto).ToLower();
        }

        private static string ObterTextoDeCheckInOuCheckOut(bool possuiOutroClienteEmCheckIn, bool checkInEmAberto)
        {
            // When another client holds the check-in, the shown client can only be checked in, so
            // the label stays Check-In even while a check-in is open.
            if (possuiOutroClienteEmCheckIn)
                return CheckIn;

            if (checkInEmAberto == false)
                return CheckIn;

            return CheckOut;
        }

        public static string ObterTextoDeFazerCheckIn()
        {
            return ObterTextoAtualizado(false, false);
        }

        public static string ObterTextoDeFazerCheckOut()
        {
            return ObterTextoAtualizado(false, true);
        }

        /// <summary>
        /// GPS disabled and permission denied also raise navigation events so the view can open the
        /// matching settings. An unsupported location service only shows a message. Any other
        /// exception is logged before the generic message is shown.
        /// </summary>
        private async Task TratarExcecaoDeCheckInAsync(Exception e, CheckInCheckOutDialogPresenter dialog)
        {
            switch (e)
            {
                case ServicoDeLocalizacaoNaoSuportadoException _:
                    await dialog.NotificarExcecaoDeServicoDeLocalizacaoNaoSuportadoException();
                    break;

                case ServicoDeLocalizacaoDesabilitadoException _:
                    await dialog.NotificarExcecaoDeServicoDeLocalizacaoDesabilitadoException();
                    NavegarParaConfiguracoesDeGps?.Invoke();
                    break;

                case PermissaoNegadaException _:
                    await dialog.NotificarExcecaoDePermissaoNegadaException();
                    NavegarParaConfiguracoesDePermissaoAoLocal?.Invoke();
                    break;

                default:
                    DevLogGateway.LogarErro(e);
                    await dialog.NotificarExcecao(e);
                    break;
            }
        }
    }
}
