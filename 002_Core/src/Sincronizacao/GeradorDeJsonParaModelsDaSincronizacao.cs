/*
 * Builds the JSON strings sent to the server for orders, e-mail sending, account signup data, a
 * CNPJ and generic entities. Each of them uses the shared IsoDateTimeConverter, so any DateTime
 * serialized through it, rather than preformatted as a string, is written as yyyy-MM-dd and loses
 * its time part. The order payload is an anonymous object, so its property names are the JSON
 * field names.
 */
namespace Core.Sincronizacao
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Core.Clientes.Atendimentos;
    using Core.Infraestrutura;
    using Core.PoliticasComerciais.DescontosEmLote;
    using Core.Pedidos;
    using Core.Pedidos.CamposCustom;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Serialization;

    public static class GeradorDeJsonParaModelsDaSincronizacao
    {
        /// <summary>
        /// Static and shared by every method here. Changing its format changes the date output of
        /// every payload, including entity sync.
        /// </summary>
        private static readonly IsoDateTimeConverter IsoDateTimeConverter = new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd" };

        /// <summary>
        /// Gathers the order's single-value and multi-value custom fields into a builder, then
        /// hands off to the overload that takes a ready builder.
        /// </summary>
        public static string GerarJsonPedido(Pedido pedido)
        {
            var campoCustomJsonBuilder = new CampoCustomJsonBuilder();
            campoCustomJsonBuilder.AdicionarCamposDeValorUnico(CampoCustomPedido.Buscar(pedido));
            campoCustomJsonBuilder.AdicionarCamposDeValorMultiplo(CampoCustomPedido.BuscarCamposDeValorMultiplo(pedido));

            return GerarJsonPedido(pedido, campoCustomJsonBuilder);
        }

        public static string GerarJsonPedido(Pedido pedido, CampoCustomJsonBuilder campoCustomJsonBuilder)
        {
            var etapa = IdentificarEtapaDoPedidoUsecaseFactory.Make().Executar(pedido);

            // Items are ordered by ID so the array order is stable. Union joins promotion and
            // policy rules and drops duplicates by default equality. CotacaoMoeda uses invariant
            // "N2", so 1234.5 becomes "1,234.50". DataEmissao is sent date-only, DataCriacao as a
            // full timestamp or null, TipoPedidoId 0 as null, and a null EnderecoEntregaId as 0.
            var jsonPedidoAPI = new
            {
                pedido.ClienteID,
                pedido.RepresentadaID,
                pedido.CriadorID,
                pedido.Status,
                pedido.PedidoOrigemId,
                Itens = pedido.Itens.OrderBy(x => x.ID).Select(item => new
                {
                    ItemProdutoID = item.ProdutoID,
                    ItemQuantidade = item.Quantidade,
                    ItemInformacoesAdicionais = item.InformacoesAdicionais,
                    ItemListaDescontos = item.Descontos,
                    ItemPrecoFinal = item.PrecoFinal,
                    ItemCotacaoMoeda = item.CotacaoMoeda.ToString("N2", CultureInfo.InvariantCulture),
                    ItemTabelaPrecoId = item.TabelaPrecoID,
                    ItemQtdGradeString = item.QuantidadeGradeString,
                    ItemConfiguracaoICMSSTID = item.ConfiguracaoICMSSTID,
                    ItemST = item.ST,
                    ItemRegrasPromocionaisEPoliticasAplicadas = item.RegrasItemPedidoPromocao.Union(item.RegrasItemPedidoPolitica),
                    ItemProdutoPesoBruto = item.ProdutoPesoBruto,
                    ItemProdutoLargura = item.ProdutoLargura,
                    ItemProdutoAltura = item.ProdutoAltura,
                    ItemProdutoComprimento = item.ProdutoComprimento,
                    ItemProdutoPossuiPesoEDimensoesUnitarias = item.ProdutoPossuiPesoEDimensoesUnitarias(),
                    ItemProdutoMultiplo = item.ProdutoMultiplo,
                    ItemValorFreteUnitario = item.ValorFreteUnitario,
                    GrupoGrades = item.GrupoGrades,
                    ItemProdutoGradeSnapshotID = item.ProdutoGradeSnapshotID,
                }),
                DataEmissao = pedido.DataEmissao.ToString("yyyy-MM-dd"),
                DataCriacao = pedido.DataDeCriacao != null ? pedido.DataDeCriacao.Value.ToString("yyyy-MM-dd HH:mm:ss") : null,
                TipoPedidoId = pedido.TipoPedidoId == 0 ? (int?)null : pedido.TipoPedidoId,
                pedido.CondicaoPagamento,
                pedido.CondicaoPagamentoID,
                pedido.FormaPagamentoID,
                pedido.InformacoesAdicionais,
                pedido.ContatoID,
                pedido.TransportadoraID,
                EtapaId = etapa,
                CamposCustomizados = campoCustomJsonBuilder.Make(),
                pedido.PoliticaPedido,
                EnderecoEntregaId = pedido.EnderecoEntregaId ?? 0,
                AtendimentoIds = AtendimentoService.ObterIdsDosAtendimentosVinculadosAoPedidoParaSincronizacao(pedido.ID),
                pedido.ValorFrete,
                pedido.UniqueID
            };

            return JsonConvert.SerializeObject(jsonPedidoAPI, IsoDateTimeConverter);
        }

        public static string GerarJsonEnvioEmail(List<string> emails, string assunto, string mensagem, string assinatura, int onlineId)
        {
            // Line breaks become "<br/>"; a "\r\n" pair becomes "\r<br/>". A null mensagem throws
            // from Replace before serialization.
            return JsonConvert.SerializeObject(new
            {
                to = emails,
                subject = assunto,
                message = mensagem.Replace("\n", "<br/>"),
                signature = assinatura,
                OnlineId = onlineId
            }, IsoDateTimeConverter);
        }

        public static string GerarJsonDadosDeCadastro(Core.Administrativo.CriarConta.DadosCadastro dadosCadastro) =>
            JsonConvert.SerializeObject(dadosCadastro, IsoDateTimeConverter);

        /// <summary>
        /// Serializes the bare string as a JSON string literal; for example, 123 becomes "123" with
        /// quotes.
        /// </summary>
        public static string GerarJsonCnpj(string cnpj) =>
            JsonConvert.SerializeObject(cnpj, IsoDateTimeConverter);

        /// <summary>
        /// An IsoDateTimeConverter whose date format is chosen when it is constructed, rather than
        /// fixed.
        /// </summary>
        public class DateFormatConverter : IsoDateTimeConverter
        {
            public DateFormatConverter(string format)
            {
                base.DateTimeFormat = format;
            }
        }

        /// <summary>
        /// When atualizarCadastradoOffline is true, every serializable property is written.
        /// Otherwise a SincronizacaoContractResolver built for this record decides which properties
        /// appear, and the output is compact.
        /// </summary>
        public static string GerarJsonEntidades(IModel registro, bool atualizarCadastradoOffline)
        {
            if (atualizarCadastradoOffline)
            {
                return JsonConvert.SerializeObject(registro, IsoDateTimeConverter);
            }

            return JsonConvert.SerializeObject(
                    registro,
                    Formatting.None,
                    new JsonSerializerSettings
                    {
                        ContractResolver = new SincronizacaoContractResolver(registro),
                        Converters = new List<JsonConverter> { IsoDateTimeConverter }
                    });
        }
    }
}
