/*
 * Produces a PDF of an order by having an online API render it and then saving the file on the
 * device. BaixarPdfGeradoPeloOnline shows a progress dialog and has ObterJsonDoPedido gather the
 * order's creator, order type, client, carrier, aggregator products and product image URLs into a
 * ModeloPedidoPDF serialized as JSON. It then posts that JSON, downloads the file from the
 * returned link and writes it to the configured directory. PdfPossuiErrosDeValidacao is a separate
 * check that shows an alert and returns true when there is no Internet connection or no
 * representada is selected.
 */
using Core.Clientes;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos.TiposDePedido;
using Core.Produtos;
using Core.Produtos.Imagens;
using Core.Transportadoras;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Pedidos.PDF
{
    public class GeradorDePDF
    {
        private readonly IAlertView _alertView;
        private readonly IColaboradorGateway _colaboradorGateway;
        private readonly IConexaoInternet _conexaoInternet;
        private readonly ITipoPedidoGateway _tipoPedidoGateway;
        private readonly IClienteGateway _clienteGateway;
        private readonly ITransportadoraGateway _transportadoraGateway;
        private readonly IObterUrlDaImagemDoProduto _obterUrlDaImagemDoProduto;
        private readonly IProdutoGateway _produtoGateway;
        private readonly IDeviceContext _deviceContext;
        /// <summary>
        /// Company ID passed to every product image URL lookup.
        /// </summary>
        private readonly int _empresaId;
        /// <summary>
        /// Directory the downloaded PDF is written to; the file name comes from Formatar.NomePDF
        /// for the order.
        /// </summary>
        private readonly string _diretorioParaSalvarPdfDoPedido;

        public GeradorDePDF(
            IAlertView alertView,
            IConexaoInternet conexaoInternet,
            int empresaId,
            IColaboradorGateway colaboradorGateway,
            ITipoPedidoGateway tipoPedidoGateway,
            IClienteGateway clienteGateway,
            ITransportadoraGateway transportadoraGateway,
            IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto,
            IProdutoGateway produtoGateway,
            IDeviceContext deviceContext,
            string diretorioParaSalvarPdfDoPedido)
        {
            _alertView = alertView;
            _conexaoInternet = conexaoInternet;
            _empresaId = empresaId;
            _colaboradorGateway = colaboradorGateway;
            _tipoPedidoGateway = tipoPedidoGateway;
            _clienteGateway = clienteGateway;
            _transportadoraGateway = transportadoraGateway;
            _obterUrlDaImagemDoProduto = obterUrlDaImagemDoProduto;
            _produtoGateway = produtoGateway;
            _deviceContext = deviceContext;
            _diretorioParaSalvarPdfDoPedido = diretorioParaSalvarPdfDoPedido;
        }

        /// <summary>
        /// Returns the full path of the saved PDF, or null when the API response is null or any
        /// step throws; exceptions are only written to the console, so callers get null rather than
        /// an error.
        /// </summary>
        public async Task<string> BaixarPdfGeradoPeloOnline(Pedido pedido)
        {
            try
            {
                _deviceContext.NovoIniciarDialogProgresso("Gerando o arquivo PDF", "Por favor, aguarde um instante");

                var json = await ObterJsonDoPedido(pedido);
                var url = await ObterUrlDaApi.ExecutarAsync("pedidos/pdf/");

                var urlComIdentificacaoMobile = GerarIdentificacaoMobile.Executar(url);

                // The POST carries authentication headers and goes to the URL with mobile
                // identification; the response is read as ResultadoGeradorDePDF, whose Link is
                // then downloaded as raw bytes.
                var response = await RequisicaoFlurl.Criar(urlComIdentificacaoMobile).AdicionarHeadersDeAutenticacao().PostJson<ResultadoGeradorDePDF>(json);

                if (response == null)
                    return null;

                var arquivoPdf = await RequisicaoFlurl.Criar(response.Link).GetBytes();

                var fullName = Path.Combine(_diretorioParaSalvarPdfDoPedido, Formatar.NomePDF(pedido));
                // WriteAllBytes creates the file or overwrites one with the same name.
                File.WriteAllBytes(fullName, arquivoPdf);

                return fullName;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
            finally
            {
                // Runs on every exit, including the early null return and the catch, so the
                // progress dialog opened above is closed in all cases.
                await _deviceContext.NovoFecharDialogProgressoAsync();
            }
        }

        private Task<string> ObterJsonDoPedido(Pedido pedido)
        {
            // Aggregator products are resolved before the images because their IDs are also looked
            // up for images.
            return AppTask.Run(async () =>
            {
                var criador = ObterCriadorPedido(pedido.CriadorID);
                var tipoDePedido = ObterTipoDePedido(pedido.TipoPedidoId);
                var cliente = ObterCliente(pedido.ClienteID);
                var transportadora = ObterTransportadora(pedido.TransportadoraID);
                var produtosAgregadores = ObterCodigoProdutosAgregadores(pedido);
                var imagensDosProdutos = await ObterImagensDosProdutos(pedido, produtosAgregadores);

                var json = JsonConvert.SerializeObject(new ModeloPedidoPDF(pedido, criador, tipoDePedido, cliente, transportadora, imagensDosProdutos, produtosAgregadores));
                return json;
            });
        }

        private TipoPedido ObterTipoDePedido(int? tipoPedidoId)
        {
            // A null tipoPedidoId is passed to the gateway as 0; the as cast yields null when the
            // gateway returns something other than a TipoPedido.
            return _tipoPedidoGateway.Obter(tipoPedidoId ?? 0) as TipoPedido;
        }

        private Colaborador ObterCriadorPedido(int criadorId)
        {
            return _colaboradorGateway.BuscarPorId(criadorId) as Colaborador;
        }

        private Cliente ObterCliente(int clienteId)
        {
            return _clienteGateway.ObterClienteCompletoPorID(clienteId) as Cliente;
        }

        private Transportadora ObterTransportadora(int transportadoraId)
        {
            return _transportadoraGateway.ObterPorID(transportadoraId);
        }

        /// <summary>
        /// Maps product ID to image URL, first for each item's product and then for each aggregator
        /// product; lookups run one after another, and products without a non-blank URL get no
        /// entry.
        /// </summary>
        private async Task<Dictionary<int, string>> ObterImagensDosProdutos(Pedido pedido, List<Produto> produtosAgregadores)
        {
            var produtosImagens = new Dictionary<int, string>();

            foreach (var itemPedido in pedido.Itens)
            {
                await ObterImagemDoProduto(itemPedido.ProdutoID, produtosImagens);
            }

            foreach (var produto in produtosAgregadores)
            {
                await ObterImagemDoProduto(produto.ID, produtosImagens);
            }

            return produtosImagens;
        }

        private async Task ObterImagemDoProduto(int produtoId, Dictionary<int, string> produtosImagens)
        {
            var imagem = await _obterUrlDaImagemDoProduto.ExecutarAsync(_empresaId, produtoId);
            if (string.IsNullOrWhiteSpace(imagem)) return;

            // Indexer assignment instead of Add, so a product that appears in several items, or
            // also as an aggregator, overwrites its own entry instead of throwing.
            produtosImagens[produtoId] = imagem;
        }

        /// <summary>
        /// Returns the distinct aggregator products referenced by the items, in order of first
        /// reference. Example: aggregator IDs 5, 5 and 7 query the gateway for 5 and 7 once each
        /// and return [5, 7]; an ID the gateway does not find is left out and is queried again each
        /// time it reappears.
        /// </summary>
        private List<Produto> ObterCodigoProdutosAgregadores(Pedido pedido)
        {
            var produtosAgregadores = new List<Produto>();

            foreach (var itemPedido in pedido.Itens)
            {
                if (itemPedido.ProdutoAgregadorId.HasValue)
                {
                    if (produtosAgregadores.Any(pa => pa.ID == itemPedido.ProdutoAgregadorId!.Value))
                        continue;

                    var produtoAgregador = _produtoGateway.BuscarPorID(itemPedido.ProdutoAgregadorId!.Value);
                    if (produtoAgregador != null)
                        produtosAgregadores.Add(produtoAgregador);
                }
            }
            return produtosAgregadores;
        }

        /// <summary>
        /// Connectivity is checked before the representada, so only one alert appears even when
        /// both checks fail; false means neither problem was found.
        /// </summary>
        public bool PdfPossuiErrosDeValidacao(IPedido pedido)
        {
            if (!_conexaoInternet.PossuiConexaoInternet())
            {
                // The alert task is handed to TaskExceptions.TentarExecutar instead of being
                // awaited, which keeps this method synchronous.
                TaskExceptions.TentarExecutar(_alertView.ExibirMensagem("Conexão necessária", "Para executar esta ação o aparelho precisa estar conectado à Internet. Por favor, verifique a sua conexão e tente novamente.", "Fechar"));
                return true;
            }
            if (pedido.RepresentadaID <= 0)
            {
                TaskExceptions.TentarExecutar(_alertView.ExibirMensagem("Visualizar PDF", "Para visualizar o PDF é preciso selecionar uma representada.", "Fechar"));
                return true;
            }

            return false;
        }
    }
}
