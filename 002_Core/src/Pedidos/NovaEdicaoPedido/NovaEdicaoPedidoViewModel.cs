/*
 * Backs a screen for creating or editing an order. It keeps each field's current value and calls
 * an Action or event each time a setter runs, so a view can redraw. InicializarDadosAsync loads
 * the default supplier, payment conditions, order types and carriers once on a background task,
 * and only then assigns the properties so the notifications fire after the work is done. Selection
 * methods chain further loads: choosing a client reloads its contacts and resets the delivery
 * address. Navigation is requested by setting a boolean *Argumento property to true, whose setter
 * raises the matching event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Core.CasasDecimais.CamposDoPedido;
using Core.Clientes;
using Core.Colaboradores;
using Core.Contatos;
using Core.CondicoesDePagamento;
using Core.Empresas.UseCases;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos.NovaEdicaoPedido.Listagem;
using Core.Pedidos.TiposDePedido;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Core.Representadas;
using Core.Transportadoras;

namespace Core.Pedidos.NovaEdicaoPedido
{
    public class NovaEdicaoPedidoViewModel
    {
        private readonly IColaboradorGateway _colaboradorGateway;
        private readonly IPossuiRepresentadaUseCase _possuiRepresentadaUseCase;
        private readonly INovoObterCondicoesDePagamentoUsecase _obterCondicoesDePagamentoUsecase;
        private readonly IVerificarValorMinimoCondicaoDePagamentoUsecase _verificarValorMinimoCondicaoDePagamentoUsecase;
        private readonly IRepresentadaGateway _representadaGateway;
        private readonly IPossuiPermissaoTipoPedidoUseCase _possuiPermissaoTipoPedidoUseCase;
        private readonly ITipoPedidoGateway _tipoPedidoGateway;
        private readonly ITransportadoraGateway _transportadoraGateway;
        /// <summary>
        /// Set before the first await, so a second call made while the first is still loading
        /// returns at once. It is never reset, so the lookup data loads at most once per instance.
        /// </summary>
        private bool _inicializado;
        /// <summary>
        /// IDs of payment conditions whose minimum value was accepted against TotalSemIPIST. It is
        /// replaced as a whole each time the condition list is rebuilt, and it starts empty, so
        /// every ID reads as disabled until initialization has run.
        /// </summary>
        private HashSet<int> _condicoesDePagamentoHabilitadas = new HashSet<int>();
        
        public NovaEdicaoPedidoViewModel(
            IColaboradorGateway colaboradorGateway,
            IPossuiRepresentadaUseCase possuiRepresentadaUseCase,
            INovoObterCondicoesDePagamentoUsecase obterCondicoesDePagamentoUsecase,
            IVerificarValorMinimoCondicaoDePagamentoUsecase verificarValorMinimoCondicaoDePagamentoUsecase,
            IRepresentadaGateway representadaGateway,
            IPossuiPermissaoTipoPedidoUseCase possuiPermissaoTipoPedidoUseCase, 
            ITipoPedidoGateway tipoPedidoGateway,
            ITransportadoraGateway transportadoraGateway)
        {
            _colaboradorGateway = colaboradorGateway;
            _possuiRepresentadaUseCase = possuiRepresentadaUseCase;
            _obterCondicoesDePagamentoUsecase = obterCondicoesDePagamentoUsecase;
            _verificarValorMinimoCondicaoDePagamentoUsecase = verificarValorMinimoCondicaoDePagamentoUsecase;
            _representadaGateway = representadaGateway;
            _possuiPermissaoTipoPedidoUseCase = possuiPermissaoTipoPedidoUseCase;
            _tipoPedidoGateway = tipoPedidoGateway;
            _transportadoraGateway = transportadoraGateway;
        }
        
        /// <summary>
        /// The steps inside the background block depend on one another: the supplier must be stored
        /// before the conditions are queried, and the conditions must be built before the field
        /// type is chosen.
        /// </summary>
        public async Task InicializarDadosAsync()
        {
            // Guard that makes repeat calls no-ops, including calls that arrive while the first
            // load is still in progress.
            if (_inicializado) return; 
            
            _inicializado = true;

            // Results go into locals so that each property, and its handler, is set exactly once
            // after the background work finishes.
            var representadaEhVisivel = false;
            IRepresentada representada = null;
            var tipoDePedidoEhVisivel = false;
            List<SelecaoItem> listaDeCondicoesDePagamento = null;
            var tipoDeCondicaoDePagamento = TipoDeConfiguracaoCondicaoPagamento.TextoLivre;
            List<SelecaoItem> listaDeTiposDePedido = null;
            List<SelecaoItem> transportadoras = null;

            // All gateway and use-case calls run inside this one background block. They write only
            // to locals and the supplier field, and nothing here touches a property or raises an event.
            await AppTask.Run(
                () =>
                {
                    representadaEhVisivel = _possuiRepresentadaUseCase.Executar();

                    representada = _representadaGateway.ObterRepresentadaPadrao();
                    // The field is written directly, skipping the setter, so that
                    // InicializarListaDeCondicoesDePagamento can read Representada?.ID for this
                    // supplier without raising RepresentadaAtualizada from the background task.
                    _representada = representada;

                    // Filtered by the supplier stored just above. If no client has been selected
                    // yet, 0 is passed in place of its ID.
                    listaDeCondicoesDePagamento = InicializarListaDeCondicoesDePagamento();

                    // Uses the freshly built list. With no free text, or with a condition already
                    // selected, a non-empty list gives PreCadastrada and an empty one gives
                    // TextoLivre.
                    tipoDeCondicaoDePagamento = DefinirTipoDoCampoDeCondicaoDePagamento(
                        CondicaoDePagamentoTextoLivre,
                        CondicaoPagamentoSelecionado,
                        listaDeCondicoesDePagamento);

                    tipoDePedidoEhVisivel = _possuiPermissaoTipoPedidoUseCase.Executar();

                    listaDeTiposDePedido = CriarListaDePedidos();

                    transportadoras = BuscarTransportadoras(_transportadoraGateway);
                });

            // Assigned in this order after the await. The Representada setter here is what finally
            // raises RepresentadaAtualizada for the value stored earlier through the field.
            RepresentadaEhVisivel = representadaEhVisivel;
            Representada = representada;
            ListaDeCondicoesDePagamento = listaDeCondicoesDePagamento;
            TipoDePedidoEhVisivel = tipoDePedidoEhVisivel;
            TipoDeConfiguracaoDaCondicaoDePagamento = tipoDeCondicaoDePagamento;
            ListaDeTiposDePedido = listaDeTiposDePedido;
            ListaDeTransportadoras = transportadoras;
        }
        
        /// <summary>
        /// Queries the use case with the current supplier and client IDs (0 when missing) and the
        /// selected condition's ID (null when none). It refreshes the enabled set from the same
        /// result and returns ID/name pairs in the use case's order.
        /// </summary>
        private List<SelecaoItem> InicializarListaDeCondicoesDePagamento()
        {
            var condicoesDePagamento = _obterCondicoesDePagamentoUsecase.Executar(
                Representada?.ID ?? 0,
                Cliente?.ID ?? 0,
                CondicaoPagamentoSelecionado?.Id);

            // Must run before the projection, because SelecaoItem keeps only ID and name, and the
            // minimum value is needed for the check.
            AtualizarCondicoesDePagamentoHabilitadasAsync(condicoesDePagamento);
            
            return condicoesDePagamento
                .Select(c => new SelecaoItem(
                    c.ID,
                    c.Nome))
                .ToList();
        }

        /// <summary>
        /// The total compared with each payment condition's ValorMinimo when the enabled set is
        /// built. The setter is private and the value starts at 0.
        /// </summary>
        public decimal TotalSemIPIST { get; private set; }
        
        /// <summary>
        /// Runs synchronously despite its name. Example: for conditions 3 and 7, where the use case
        /// accepts the total only for 3, the set becomes {3}, and CondicaoDePagamentoHabilitada(7)
        /// returns false. Duplicate IDs collapse into one entry in the HashSet.
        /// </summary>
        private void AtualizarCondicoesDePagamentoHabilitadasAsync(List<ICondicaoPagamento> condicoesDePagamento)
        {
            var condicoesDePagamentoHabilitadas = new List<int>();
            foreach (var condicaoDePagamento in condicoesDePagamento)
            {
                if (_verificarValorMinimoCondicaoDePagamentoUsecase.Executar(TotalSemIPIST, condicaoDePagamento.ValorMinimo))
                {
                    condicoesDePagamentoHabilitadas.Add(condicaoDePagamento.ID);
                }
            }
            // The field only ever points to a fully built set, because the new set is assigned
            // after the loop finishes.
            _condicoesDePagamentoHabilitadas = new HashSet<int>(condicoesDePagamentoHabilitadas);
        }
        
        /// <summary>
        /// Free text wins only when it is not blank and no pre-registered condition is selected.
        /// Example: text "30 dias" with no selection gives TextoLivre even if the list has items.
        /// The same text with a selection falls through to the list check.
        /// </summary>
        private static TipoDeConfiguracaoCondicaoPagamento DefinirTipoDoCampoDeCondicaoDePagamento(
            string condicaoDePagamentoTextoLivre,
            SelecaoItem? condicaoDePagamentoSelecionado,
            List<SelecaoItem> listaDeCondicoesDePagamento)
        {
            if (!string.IsNullOrWhiteSpace(condicaoDePagamentoTextoLivre) && !condicaoDePagamentoSelecionado.HasValue)
            {
                return TipoDeConfiguracaoCondicaoPagamento.TextoLivre;
            }

            if (listaDeCondicoesDePagamento.Any())
            {
                return TipoDeConfiguracaoCondicaoPagamento.PreCadastrada;
            }

            return TipoDeConfiguracaoCondicaoPagamento.TextoLivre;
        }

        /// <summary>
        /// Answers from the set built at the last load. An ID the use case did not return gives
        /// false, and so does any ID before initialization.
        /// </summary>
        public bool CondicaoDePagamentoHabilitada(int condicaoDePagamentoId)
        {
            return _condicoesDePagamentoHabilitadas.Contains(condicaoDePagamentoId);
        }

        public event Action NavegarParaTelaDeProdutos;

        private bool _navegarParaTelaDeProdutosArgumento = false;
        /// <summary>
        /// Every assignment of true raises the event, even when the value was already true, because
        /// the check is on the new value and not on a change. Assigning false only stores the
        /// value.
        /// </summary>
        public bool NavegarParaTelaDeProdutosArgumento
        {
            get { return _navegarParaTelaDeProdutosArgumento; }
            set
            {
                _navegarParaTelaDeProdutosArgumento = value;
                
                if (_navegarParaTelaDeProdutosArgumento)
                {
                    NavegarParaTelaDeProdutos?.Invoke();
                }
            }
        }

        /// <summary>
        /// Awaits a background task that always yields true, so the navigation event is raised
        /// after an await rather than synchronously inside the click call.
        /// </summary>
        public async Task BotaoProdutosClicado()
        {
            if (await AppTask.Run(() => true))
            {
                NavegarParaTelaDeProdutosArgumento = true;
            }
        }

        public event Action NavegarParaTelaDeClientes;

        private bool _navegarParaTelaDeClientesArgumento = false;
        /// <summary>
        /// Same pattern as the products navigation: assigning true raises NavegarParaTelaDeClientes
        /// each time.
        /// </summary>
        public bool NavegarParaTelaDeClientesArgumento
        {
            get { return _navegarParaTelaDeClientesArgumento; }
            set
            {
                _navegarParaTelaDeClientesArgumento = value;
                
                if (_navegarParaTelaDeClientesArgumento)
                {
                    NavegarParaTelaDeClientes?.Invoke();
                }
            }
        }

        /// <summary>
        /// Same deferred-by-await pattern as BotaoProdutosClicado, here for the client screen.
        /// </summary>
        public async Task BotaoClientesClicado()
        {
            if (await AppTask.Run(() => true))
            {
                NavegarParaTelaDeClientesArgumento = true;
            }
        }

        public event Action NavegarParaTelaDeRepresentadas;

        private bool _navegarParaTelaDeRepresentadasArgumento = false;
        /// <summary>
        /// Assigning true raises NavegarParaTelaDeRepresentadas; it is driven by
        /// BotaoRepresentadasClicado.
        /// </summary>
        public bool NavegarParaTelaDeRepresentadasArgumento
        {
            get { return _navegarParaTelaDeRepresentadasArgumento; }
            set
            {
                _navegarParaTelaDeRepresentadasArgumento = value;
                
                if (_navegarParaTelaDeRepresentadasArgumento)
                {
                    NavegarParaTelaDeRepresentadas?.Invoke();
                }
            }
        }

        public event Action NavegarParaTelaDeSelecaoDeVendedores;

        private bool _navegarParaTelaDeSelecaoDeVendedoresArgumento = false;
        public bool NavegarParaTelaDeSelecaoDeVendedoresArgumento
        {
            get { return _navegarParaTelaDeSelecaoDeVendedoresArgumento; }
            set
            {
                _navegarParaTelaDeSelecaoDeVendedoresArgumento = value;

                if (_navegarParaTelaDeSelecaoDeVendedoresArgumento)
                {
                    NavegarParaTelaDeSelecaoDeVendedores?.Invoke();
                }
            }
        }

        /// <summary>
        /// Unlike the other buttons, this one requests navigation synchronously, with no background
        /// await first.
        /// </summary>
        public void BotaoVendedorClicado()
        {
            NavegarParaTelaDeSelecaoDeVendedoresArgumento = true;
        }

        /// <summary>
        /// Display pair cached whenever Cliente is set. The event passes this pair, not the client
        /// object.
        /// </summary>
        public (string Exibicao, string Subtitulo) ClienteTexto { get; private set; }
        public event Action<(string Exibicao, string Subtitulo)> ClienteAtualizado;

        private Cliente _cliente;
        public Cliente Cliente
        {
            get { return _cliente; }
            private set
            {
                _cliente = value;
                // FormatarCliente calls ToString and RazaoSocial on the value with no null check,
                // so the setter expects a non-null client.
                ClienteTexto = FormatarCliente(value);
                ClienteAtualizado?.Invoke(ClienteTexto);
            }
        }

        /// <summary>
        /// The order matters: the client is stored first, then its contacts are reloaded (which
        /// also clears the chosen contact), then the address is reset to the client's main one with
        /// id 0.
        /// </summary>
        public async Task SelecionarCliente(int id)
        {
            Cliente = await AppTask.Run(() => ClienteGatewaySQLiteFactory.Make().ObterPorID(id));
            await AtualizarListaDeContatos();
            await SelecionarEndereco(0);
        }

        private (string Exibicao, string Subtitulo) FormatarCliente(ICliente cliente)
        {
            var exibicao = cliente.ToString();
            var subtitulo = cliente.RazaoSocial;
            return (exibicao, subtitulo);
        }

        /// <summary>
        /// A public delegate field rather than an event, so any caller can replace or invoke it
        /// directly. The same holds for the other Action fields below.
        /// </summary>
        public Action<SelecaoItem?> ContatoAtualizado;
        private SelecaoItem? _contato;
        public SelecaoItem? Contato
        {
            get { return _contato; }
            private set
            {
                _contato = value;
                ContatoAtualizado?.Invoke(value);
            }
        }

        public Action<List<SelecaoItem>> ListaDeContatosAtualizada;
        private List<SelecaoItem> _listaDeContatos = new List<SelecaoItem>();
        public List<SelecaoItem> ListaDeContatos
        {
            get { return _listaDeContatos; }
            private set
            {
                _listaDeContatos = value;
                ListaDeContatosAtualizada?.Invoke(value);
            }
        }

        /// <summary>
        /// Example: with contacts 4 and 9 in the list, contatoId 9 selects that item, while 5 or
        /// null sets Contato to null. The handler fires in every case, even when the value does not
        /// change.
        /// </summary>
        public async Task SelecionarContato(int? contatoId)
        {
            if (ListaDeContatos.Exists(c => c.Id == contatoId))
            {
                Contato = ListaDeContatos.FirstOrDefault(c => c.Id == contatoId);
            }
            else
            {
                Contato = null;
            }
        }

        /// <summary>
        /// The contact is cleared first so that no contact from the previous client stays selected.
        /// If there is no client, the old list is left untouched.
        /// </summary>
        private async Task AtualizarListaDeContatos()
        {
            await SelecionarContato(null);

            if (Cliente == null) return;
            
            var listaDeContatos = await AppTask.Run(() =>
            {
                // Called before Contatos is read, just as SelecionarEndereco calls it before
                // reading EnderecosAdicionais.
                Cliente.CarregarModelsAninhados();

                return Cliente.Contatos
                    .Select(c =>
                        new SelecaoItem(
                            c.ID,
                            c.Nome))
                    .ToList();
            });

            ListaDeContatos = listaDeContatos;
        }

        public (string Exibicao, string Subtitulo) RepresentadaTexto { get; private set; }
        public event Action<(string Exibicao, string Subtitulo)> RepresentadaAtualizada;

        private IRepresentada _representada;
        /// <summary>
        /// The setter is also reached from InicializarDadosAsync after the field was already
        /// written, so it can fire with a value that is already stored.
        /// </summary>
        public IRepresentada Representada
        {
            get { return _representada; }
            private set
            {
                _representada = value;
                RepresentadaTexto = FormatarRepresentada(value);
                RepresentadaAtualizada?.Invoke(RepresentadaTexto);
            }
        }

        /// <summary>
        /// Null gives two empty strings, so the setter accepts a null supplier.
        /// </summary>
        private (string Exibicao, string Subtitulo) FormatarRepresentada(IRepresentada representada)
        {
            if (representada == null)
            {
                return (string.Empty, string.Empty);
            }
            
            var exibicao = representada.ToString();
            var subtitulo = representada.RazaoSocial;
            return (exibicao, subtitulo);
        }

        public async Task BotaoRepresentadasClicado()
        {
            if (await AppTask.Run(() => true))
            {
                NavegarParaTelaDeRepresentadasArgumento = true;
            }
        }

        /// <summary>
        /// Only replaces the supplier. The payment condition list and the enabled set built during
        /// initialization are left as they were.
        /// </summary>
        public async Task SelecionarRepresentada(int id)
        {
            Representada = await AppTask.Run(() => RepresentadaGatewaySQLiteFactory.Make().ObterPorID(id));
        }

        public event Action<bool> RepresentadaEhVisivelAtualizada;
        /// <summary>
        /// Starts true, so the supplier field counts as visible until initialization stores the use
        /// case's answer.
        /// </summary>
        private bool _representadaEhVisivel = true;

        public bool RepresentadaEhVisivel
        {
            get { return _representadaEhVisivel; }
            private set
            {
                _representadaEhVisivel = value;
                RepresentadaEhVisivelAtualizada?.Invoke(value);
            }
        }

        public string VendedorTexto { get; private set; }
        public event Action<string> VendedorAtualizado;

        private Colaborador _vendedor;
        public Colaborador Vendedor
        {
            get { return _vendedor; }
            private set
            {
                _vendedor = value;
                VendedorTexto = FormatarVendedor(value);
                VendedorAtualizado?.Invoke(VendedorTexto);
            }
        }

        /// <summary>
        /// A null seller gives the prompt text in place of a name, so the view always gets a string
        /// to show.
        /// </summary>
        private string FormatarVendedor(Colaborador vendedor)
        {
            if (vendedor == null)
            {
                return "Selecione o vendedor";
            }
            
            return vendedor.Nome;
        }

        public async Task SelecionarVendedor(int id)
        {
            // A result that is not a Colaborador becomes null through the as-cast, and the prompt
            // text is then shown.
            Vendedor = await AppTask.Run(() => _colaboradorGateway.BuscarPorId(id) as Colaborador);
        }

        public string DataDeEmissaoTexto { get; private set; }
        public event Action<string> DataEmissaoAtualizada;
        private DateTime? _dataEmissao = null;

        public DateTime? DataEmissao
        {
            get { return _dataEmissao; }
            private set
            {
                _dataEmissao = value;
                DataDeEmissaoTexto = FormatarDataEmissao(value);
                DataEmissaoAtualizada?.Invoke(DataDeEmissaoTexto);
            }
        }

        private string FormatarDataEmissao(DateTime? dataEmissao)
        {
            if (!dataEmissao.HasValue) return string.Empty;

            return Formatacao.DataSimples(dataEmissao.Value);
        }
        
        /// <summary>
        /// Blank or whitespace input means no date; any other input goes through
        /// Formatacao.ParseDataSimples.
        /// </summary>
        public void SelecionarDataEmissao(string dataEmissao)
        {
            DateTime? dataEmissaoConvertida =
                !string.IsNullOrWhiteSpace(dataEmissao)
                    ? Formatacao.ParseDataSimples(dataEmissao)
                    : (DateTime?)null;
            
            if (DataEmissao is null && dataEmissaoConvertida is null)
            {
                return;
            }

            // Nullable equality also treats two nulls as equal. Example: input that parses to the
            // day already set returns here with no event, while blank input when a date is set
            // stores null and the text becomes empty.
            if (DataEmissao == dataEmissaoConvertida)
            {
                return;
            }

            DataEmissao = dataEmissaoConvertida;
        }

        public event Action<string> InformacoesAdicionaisAtualizada;
        private string _informacoesAdicionais = string.Empty;
        
        public string InformacoesAdicionais
        {
            get { return _informacoesAdicionais; }
            set
            {
                _informacoesAdicionais = value;
                InformacoesAdicionaisAtualizada?.Invoke(value);
            }
        }

        public string ValorDoFreteTexto { get; private set; }
        public event Action<string> ValorDoFreteAtualizado;
        /// <summary>
        /// Paired with ValorDoFreteTexto; the public setter always refreshes the formatted text
        /// before notifying.
        /// </summary>
        private decimal _valorDoFrete;

        public decimal ValorDoFrete
        {
            get { return _valorDoFrete; }
            set
            {
                _valorDoFrete = value;
                ValorDoFreteTexto = ValorFrete.Apresentar(value);
                ValorDoFreteAtualizado?.Invoke(ValorDoFreteTexto);
            }
        }

        /// <summary>
        /// Debounces typing. Each call cancels the previous token, waits 250 ms, and gives up if a
        /// newer call has arrived. Example: typing 1, 12 and 125 within 250 ms means only the call
        /// for 125 reaches ValorDoFrete.
        /// </summary>
        private CancellationTokenSource _atualizarValorDoFreteTokenSource;
        public async Task AtualizarValorDoFreteAsync(string valorDoFrete)
        {
            _atualizarValorDoFreteTokenSource?.Cancel();
            _atualizarValorDoFreteTokenSource = new CancellationTokenSource();
            var token = _atualizarValorDoFreteTokenSource.Token;
            
            // The delay itself is not tied to the token; cancellation is only checked after it
            // ends.
            await Task.Delay(250);

            if (token.IsCancellationRequested) return;
            
            var valorComoDecimal = await AppTask.Run(() => ValorFrete.Validar(valorDoFrete));
            
            // Checked again after validation, so a slow validation of older text cannot overwrite
            // a value set by a newer call.
            if (token.IsCancellationRequested) return;

            ValorDoFrete = valorComoDecimal;
        }

        public Action<List<SelecaoItem>> ListaDeCondicoesDePagamentoAtualizado;
        private List<SelecaoItem> _listaDeListaDeCondicoesDePagamento = new List<SelecaoItem>();
        
        public List<SelecaoItem> ListaDeCondicoesDePagamento
        {
            get { return _listaDeListaDeCondicoesDePagamento; }
            private set
            {
                _listaDeListaDeCondicoesDePagamento = value;
                ListaDeCondicoesDePagamentoAtualizado?.Invoke(value);
            }
        }

        public Action<SelecaoItem?> CondicaoPagamentoSelecionadoAtualizado;
        private SelecaoItem? _condicaoPagamentoSelecionado = null;

        public SelecaoItem? CondicaoPagamentoSelecionado
        {
            get { return _condicaoPagamentoSelecionado; }
            private set
            {
                _condicaoPagamentoSelecionado = value;
                CondicaoPagamentoSelecionadoAtualizado?.Invoke(value);
            }
        }

        /// <summary>
        /// Passing the item that is already selected does nothing, using SelecaoItem's equality;
        /// any other item is stored and its handler fires.
        /// </summary>
        public async Task SelecionarCondicaoPagamento(SelecaoItem condicaoDePagamento)
        {
            if (CondicaoPagamentoSelecionado == condicaoDePagamento) return;

            CondicaoPagamentoSelecionado = condicaoDePagamento;
        }

        public Action<TipoDeConfiguracaoCondicaoPagamento> TipoDeConfiguracaoDaCondicaoDePagamentoAtualizado;
        /// <summary>
        /// TextoLivre until initialization decides from the loaded list.
        /// </summary>
        private TipoDeConfiguracaoCondicaoPagamento _tipoDeConfiguracaoDaCondicaoDePagamento = TipoDeConfiguracaoCondicaoPagamento.TextoLivre;
        
        public TipoDeConfiguracaoCondicaoPagamento TipoDeConfiguracaoDaCondicaoDePagamento
        {
            get { return _tipoDeConfiguracaoDaCondicaoDePagamento; }
            private set
            {
                _tipoDeConfiguracaoDaCondicaoDePagamento = value;
                TipoDeConfiguracaoDaCondicaoDePagamentoAtualizado?.Invoke(value);
            }
        }
        
        /// <summary>
        /// PreCadastrada means the condition is picked from ListaDeCondicoesDePagamento; TextoLivre
        /// means it is typed into CondicaoDePagamentoTextoLivre.
        /// </summary>
        public enum TipoDeConfiguracaoCondicaoPagamento
        {
            PreCadastrada,
            TextoLivre
        }

        public Action<string> CondicaoDePagamentoTextoLivreAtualizada;
        /// <summary>
        /// Read during initialization to decide the field type, so text set before
        /// InicializarDadosAsync can force TextoLivre.
        /// </summary>
        private string _condicaoDePagamentoTextoLivre;
        
        public string CondicaoDePagamentoTextoLivre
        {
            get { return _condicaoDePagamentoTextoLivre; }
            set
            {
                _condicaoDePagamentoTextoLivre = value;
                CondicaoDePagamentoTextoLivreAtualizada?.Invoke(value);
            }
        }

        public event Action<bool> TipoDePedidoEhVisivelAtualizado;
        private bool _tipoDePedidoEhVisivel;
        
        public bool TipoDePedidoEhVisivel
        {
            get { return _tipoDePedidoEhVisivel; }
            private set
            {
                _tipoDePedidoEhVisivel = value;
                TipoDePedidoEhVisivelAtualizado?.Invoke(value);
            }
        }

        public Action<List<SelecaoItem>> ListaDeTiposDePedidoAtualizado;
        private List<SelecaoItem> _listaDeListaDeTiposDePedido = new List<SelecaoItem>();

        public List<SelecaoItem> ListaDeTiposDePedido
        {
            get { return _listaDeListaDeTiposDePedido; }
            private set
            {
                _listaDeListaDeTiposDePedido = value;
                ListaDeTiposDePedidoAtualizado?.Invoke(value);
            }
        }

        /// <summary>
        /// Inserts a "Venda" entry with ID 0 at index 0, so it always comes first, ahead of the
        /// gateway's types in their own order.
        /// </summary>
        private List<SelecaoItem> CriarListaDePedidos()
        {
            var listaDePedidos = _tipoPedidoGateway.ObterTiposDePedido();
            listaDePedidos.Insert(0, new TipoPedido{Nome = "Venda", ID = 0});
                
            return ConverterTipoPedidoParaUsarNaTela(listaDePedidos);
        }

        private static List<SelecaoItem> ConverterTipoPedidoParaUsarNaTela(List<ITipoPedido> items)
        {
            return items.Select(tipoPedido => new SelecaoItem(tipoPedido.ID, tipoPedido.Nome)).ToList();
        }
        
        public Action<SelecaoItem> TipoDePedidoSelecionadoAtualizado;
        private SelecaoItem _tipoDePedidoSelecionado;

        /// <summary>
        /// Non-nullable, so before any selection it holds SelecaoItem's default value.
        /// </summary>
        public SelecaoItem TipoDePedidoSelecionado
        {
            get { return _tipoDePedidoSelecionado; }
            private set
            {
                _tipoDePedidoSelecionado = value;
                TipoDePedidoSelecionadoAtualizado?.Invoke(value);
            }
        }

        /// <summary>
        /// Selecting the current order type again is a no-op and raises nothing.
        /// </summary>
        public void SelecionarTipoDePedido(SelecaoItem tipoDePedido)
        {
            if (TipoDePedidoSelecionado == tipoDePedido)
            {
                return;
            }
            
            TipoDePedidoSelecionado = tipoDePedido;
        }

        public event Action NavegarParaTelaDeSelecaoDeEnderecos;

        private bool _navegarParaTelaDeSelecaoDeEnderecosArgumento = false;
        public bool NavegarParaTelaDeSelecaoDeEnderecosArgumento
        {
            get { return _navegarParaTelaDeSelecaoDeEnderecosArgumento; }
            set
            {
                _navegarParaTelaDeSelecaoDeEnderecosArgumento = value;

                if (_navegarParaTelaDeSelecaoDeEnderecosArgumento)
                {
                    NavegarParaTelaDeSelecaoDeEnderecos?.Invoke();
                }
            }
        }

        public string EnderecoTexto { get; private set; }
        public Action<string> EnderecoAtualizado;
        private EnderecoDeEntregaStruct _endereco;

        /// <summary>
        /// Example: a value with no EnderecoEntregaId shows "Endereço principal do cliente", while
        /// one with an ID shows its own ToString.
        /// </summary>
        public EnderecoDeEntregaStruct Endereco
        {
            get { return _endereco; }
            private set
            {
                _endereco = value;
                EnderecoTexto = !value.EnderecoEntregaId.HasValue
                                    ? "Endereço principal do cliente"
                                    : value.ToString();
                EnderecoAtualizado?.Invoke(EnderecoTexto);
            }
        }

        /// <summary>
        /// Does nothing without a client, since the addresses to choose from belong to the client.
        /// </summary>
        public void BotaoEnderecosClicado()
        {
            if (Cliente == null)
            {
                return;
            }

            NavegarParaTelaDeSelecaoDeEnderecosArgumento = true;
        }

        /// <summary>
        /// id 0, the default, means the client's main address, built from the client's own fields
        /// with a null ID. Any other id looks up one of the client's additional addresses.
        /// </summary>
        public async Task SelecionarEndereco(int id = 0)
        {
            Endereco = await AppTask.Run(() =>
            {
                // Reads the client once at the start of the background work; with no client, null
                // is returned for the address.
                var cliente = Cliente;

                if (cliente == null)
                {
                    return null;
                }
                
                if (id == 0)
                {
                    return new EnderecoDeEntregaStruct
                    {
                        EnderecoEntregaId = null,
                        EnderecoEntregaEndereco = Cliente.Rua,
                        EnderecoEntregaCidade = Cliente.Cidade,
                        EnderecoEntregaBairro = Cliente.Bairro,
                        EnderecoEntregaNumero = Cliente.Numero,
                        EnderecoEntregaEstado = Cliente.Estado,
                        EnderecoEntregaComplemento = Cliente.Complemento,
                        EnderecoEntregaCep = Cliente.CEP
                    };
                }
                else
                {
                    cliente.CarregarModelsAninhados();
                    
                    // The id is expected to match one of the client's additional addresses,
                    // because the result's fields are read straight from the match.
                    var endereco = cliente.EnderecosAdicionais.FirstOrDefault(x => x.ID == id);
                    
                    return new EnderecoDeEntregaStruct
                    {
                        EnderecoEntregaId = endereco.ID,
                        EnderecoEntregaCep = endereco.Cep,
                        EnderecoEntregaCidade = endereco.Cidade,
                        EnderecoEntregaComplemento = endereco.Complemento,
                        EnderecoEntregaEndereco = endereco.Endereco,
                        EnderecoEntregaEstado = endereco.Estado,
                        EnderecoEntregaNumero = endereco.Numero
                    };
                }
            });
        }

        public event Action<SelecaoItem?> TransportadoraAtualizada;
        private SelecaoItem? _transportadora = null;
        
        public SelecaoItem? Transportadora
        {
            get { return _transportadora; }
            private set
            {
                _transportadora = value;
                TransportadoraAtualizada?.Invoke(value);
            }
        }

        /// <summary>
        /// Stored as passed, with no equality check, so the handler fires on every call, including
        /// for null.
        /// </summary>
        public async Task SelecionarTransportadora(SelecaoItem? transportadora)
        {
            Transportadora = transportadora;
        }

        public event Action<List<SelecaoItem>> ListaDeTransportadorasAtualizada;
        /// <summary>
        /// Starts null, unlike the other lists, so handlers and readers see null until
        /// initialization assigns the carriers.
        /// </summary>
        private List<SelecaoItem> _listaDeTransportadoras = null;
        
        public List<SelecaoItem> ListaDeTransportadoras
        {
            get { return _listaDeTransportadoras; }
            private set
            {
                _listaDeTransportadoras = value;
                ListaDeTransportadorasAtualizada?.Invoke(value);
            }
        }

        /// <summary>
        /// Static and given the gateway as a parameter. It maps each carrier to an ID/name pair in
        /// the order the gateway returns them.
        /// </summary>
        private static List<SelecaoItem> BuscarTransportadoras(ITransportadoraGateway gateway)
        {
            return gateway
                .Buscar()
                .Select(t => new SelecaoItem(t.ID, t.Nome))
                .ToList();
        }
    }
}
