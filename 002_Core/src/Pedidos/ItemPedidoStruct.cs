using System.Collections.Generic;
using System.Linq;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Produtos;

namespace Core.Pedidos
{
    /// <summary>
    /// An in-memory order item that is never persisted by the code shown here, so it can be built
    /// for pricing work without a database.
    /// </summary>
    public class ItemPedidoStruct : IItemPedido
    {
        /// <summary>
        /// Leaves Pedido and Produto null; Descontos and both rule lists still start as empty lists
        /// from their initializers.
        /// </summary>
        public ItemPedidoStruct() { }

        /// <summary>
        /// Every argument is optional, so a caller can set only the values a calculation needs.
        /// CotacaoMoeda defaults to 1, so prices are multiplied unchanged when no quote is given.
        /// clienteId, estadoCliente and condicaoPagamentoId are used only when no pedido is passed.
        /// </summary>
        public ItemPedidoStruct(decimal quantidade = 0, decimal precoFinal = 0, decimal? precoMinimo = null, decimal produtoPrecoTabela = 0, string produtoCodigo = "", string produtoNome = "", List<decimal> descontos = null, int tabelaPrecoID = 0, decimal cotacaoMoeda = 1, string produtoMoeda = "0", int id = 0, int categoriaId = 0, int clienteId = 0, int condicaoPagamentoId = 0, string estadoCliente = null, PedidoStruct pedido = null, decimal? st = null, int? configuracaoICMSSTID = null, decimal? produtoIPI = null, string produtoTipoIPI = null, int? produtoNcmId = null, int produtoId = 0, ProdutoStruct produto = null, int pedidoId = 0, decimal? valorFreteUnitario = null, decimal? totalSaldoFlex = null, int? produtoGradeSnapshotId = null, string grupoGrades = null, int? produtoAgregadorId = null)
        {
            ID = id;
            Quantidade = quantidade;
            PrecoFinal = precoFinal;
            PrecoMinimo = precoMinimo;
            ProdutoPrecoTabela = produtoPrecoTabela;
            ProdutoCodigo = produtoCodigo;
            ProdutoID = produtoId;
            ProdutoNome = produtoNome;
            CotacaoMoeda = cotacaoMoeda;
            ProdutoMoeda = produtoMoeda;
            ProdutoAgregadorId = produtoAgregadorId;
            // A null list becomes an empty one, so code that enumerates discounts needs no null
            // check after this constructor.
            Descontos = descontos ?? new List<decimal>();
            TabelaPrecoID = tabelaPrecoID;
            CategoriaId = categoriaId;
            // Builds a minimal PedidoStruct carrying only the payment condition, client ID and
            // client state. For example, clienteId 7 with estadoCliente "SP" gives
            // Pedido.ClienteID 7 and ClienteEstado "SP", with every other order field at its empty
            // value.
            Pedido = pedido ?? new PedidoStruct(0, null, null, 0, 0, null, null, null, false, 0m, condicaoPagamentoId) { ClienteID = clienteId, ClienteEstado = estadoCliente };
            ST = st;
            ConfiguracaoICMSSTID = configuracaoICMSSTID;
            ProdutoIPI = produtoIPI;
            ProdutoTipoIPI = produtoTipoIPI;
            ProdutoNcmId = produtoNcmId;
            // Produto has a private setter, so only this constructor and Clone can assign it.
            Produto = produto;
            PedidoID = pedidoId;
            ValorFreteUnitario = valorFreteUnitario;
            TotalSaldoFlex = totalSaldoFlex;
            ProdutoGradeSnapshotID = produtoGradeSnapshotId;
            GrupoGrades = grupoGrades;
        }

        /// <summary>
        /// The initializer guarantees an empty list after the parameterless constructor, but the
        /// public setter can still store null.
        /// </summary>
        public List<decimal> Descontos { get; set; } = new List<decimal>();
        public int? ProdutoGradeSnapshotID { get; set; }
        public decimal Quantidade { get; set; }
        public int ID { get; set; }
        public string GradeString { get; set; }
        public string DescontosString { get; set; }
        public decimal? TotalSaldoFlex { get; set; }
        public decimal PrecoFinal { get; set; }
        public decimal? PrecoMinimo { get; set; }
        public decimal CotacaoMoeda { get; set; }
        public string InformacoesAdicionais { get; set; }
        public bool Excluido { get; set; }
        public string ProdutoCodigo { get; set; }
        public string ProdutoNome { get; set; }
        public decimal ProdutoPrecoTabela { get; set; }
        public decimal? ProdutoComissao { get; set; }
        public string ProdutoUnidade { get; set; }
        public decimal? ProdutoIPI { get; set; }
        public decimal? ST { get; set; }
        public int? ProdutoNcmId { get; set; }
        public string ProdutoTipoIPI { get; set; }
        public string ProdutoMoeda { get; set; }
        public int? ProdutoAgregadorId { get; set; }
        public string QuantidadeGradeString { get; set; }
        public int PedidoID { get; set; }
        public int ProdutoID { get; set; }
        public int TabelaPrecoID { get; set; }
        public int EmpresaID { get; set; }

        /// <summary>
        /// Returns null when the promotion rules were set to null; otherwise it projects each
        /// rule's Desconto lazily, re-reading the current collection on every enumeration.
        /// </summary>
        public IEnumerable<decimal> DescontosDePromocoes => RegrasItemPedidoPromocao?.Select(desc => desc.Desconto);

        /// <summary>
        /// Same projection as above, over the policy rules.
        /// </summary>
        public IEnumerable<decimal> DescontosDePoliticas =>  RegrasItemPedidoPolitica?.Select(desc => desc.Desconto);
        public int? ConfiguracaoICMSSTID { get; set; }
        public int? CategoriaId { get; set; }
        public decimal? ProdutoPesoBruto { get; set; }
        public decimal? ProdutoMultiplo { get; set; }
        public decimal? ProdutoAltura { get; set; }
        public decimal? ProdutoLargura { get; set; }
        public decimal? ProdutoComprimento { get; set; }
        public bool? ProdutoPesoDimensoesUnitario { get; set; }

        public bool ProdutoPossuiPesoEDimensoesUnitarias()
        {
            // A missing value counts as true, so an item whose product never set this flag is
            // treated as having unit weight and dimensions.
            return ProdutoPesoDimensoesUnitario ?? true;
        }

        /// <summary>
        /// Stays null after the parameterless constructor; the parameterized constructor always
        /// fills it.
        /// </summary>
        public IPedido Pedido { get; set; } = null;

        public IEnumerable<IRegraItemPedido> RegrasItemPedidoPromocao { get; set; } = new List<IRegraItemPedido>();
        public IEnumerable<IRegraItemPedido> RegrasItemPedidoPolitica { get; set; } = new List<IRegraItemPedido>();
        public IProduto Produto { get; private set; }
        public decimal? ValorFreteUnitario { get; set; }
        public string GrupoGrades { get; set; }
        /// <summary>
        /// Set by callers that build a throwaway item; no calculation reads them.
        /// </summary>
        public string Ordem { get; set; }
        public decimal PrecoBruto { get; set; }

        /// <summary>
        /// Performs a shallow copy. Descontos, both rule collections, Pedido and Produto are shared
        /// with the original, so changing one of those lists changes it on both items. Ordem and
        /// PrecoBruto are not assigned and start at their defaults.
        /// </summary>
        public IItemPedido Clone()
        {
            return new ItemPedidoStruct
            {
                ID = ID,
                Quantidade = Quantidade,
                GradeString = GradeString,
                ConfiguracaoICMSSTID = ConfiguracaoICMSSTID,
                DescontosString = DescontosString,
                PrecoFinal = PrecoFinal,
                PrecoMinimo = PrecoMinimo,
                CotacaoMoeda = CotacaoMoeda,
                InformacoesAdicionais = InformacoesAdicionais,
                Excluido = Excluido,
                ProdutoCodigo = ProdutoCodigo,
                ProdutoNome = ProdutoNome,
                ProdutoPrecoTabela = ProdutoPrecoTabela,
                ProdutoComissao = ProdutoComissao,
                ProdutoUnidade = ProdutoUnidade,
                ProdutoIPI = ProdutoIPI,
                ST = ST,
                ProdutoTipoIPI = ProdutoTipoIPI,
                ProdutoMoeda = ProdutoMoeda,
                QuantidadeGradeString = QuantidadeGradeString,
                PedidoID = PedidoID,
                ProdutoID = ProdutoID,
                TabelaPrecoID = TabelaPrecoID,
                EmpresaID = EmpresaID,
                CategoriaId = CategoriaId,
                ProdutoPesoBruto = ProdutoPesoBruto,
                ProdutoMultiplo = ProdutoMultiplo,
                ProdutoAltura = ProdutoAltura,
                ProdutoLargura = ProdutoLargura,
                ProdutoComprimento = ProdutoComprimento,
                ProdutoPesoDimensoesUnitario = ProdutoPesoDimensoesUnitario,
                Pedido = Pedido,
                RegrasItemPedidoPromocao = RegrasItemPedidoPromocao,
                RegrasItemPedidoPolitica = RegrasItemPedidoPolitica,
                Descontos = Descontos,
                ProdutoNcmId = ProdutoNcmId,
                Produto = Produto,
                ValorFreteUnitario = ValorFreteUnitario,
                TotalSaldoFlex = TotalSaldoFlex,
                ProdutoGradeSnapshotID = ProdutoGradeSnapshotID,
                GrupoGrades = GrupoGrades,
                ProdutoAgregadorId = ProdutoAgregadorId
            };

        }

        /// <summary>
        /// Both 0 and negative IDs count as new, so an item built with the default id 0 is treated
        /// as unsaved.
        /// </summary>
        public bool IsNovoRegistro()
        {
            return ID <= 0;
        }
    }
}
