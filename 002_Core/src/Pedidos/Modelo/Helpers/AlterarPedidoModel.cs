/*
 * ModeloPedidoBuilder edits an order model in one of two ways, each with its own constructor and
 * build method. The first constructor copies one item's discounts, exchange rate, ST rate and
 * quantity into fields. The Alterar…DoItem setters override any of those, and Build rebuilds that
 * item and swaps it into the order. The second constructor copies the order's items into a working
 * list and stores the feature flags, use case and gateways. AlterarQuantidadeProduto then edits
 * that list one call at a time, and BuildItens writes the whole list back as the order's items.
 * Nothing reaches the order until a build method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Impostos.ConfiguracoesICMSST;
using Core.Pedidos.Modelo.ItemPedido;
using Core.TabelasDePreco;
using Core.Produtos;

namespace Core.Pedidos.Modelo.Helpers
{
    /// <summary>
    /// Holds only a message, passed straight to the base Exception.
    /// </summary>
    public class ProdutoGradeInexistenteException : Exception
    {
        public ProdutoGradeInexistenteException(string mensagem) : base(mensagem)
        {
        }
    }

    public class ModeloPedidoBuilder
    {
        private readonly string _clienteSuframa;
        
        private ModeloPedido _pedido;
        private ModeloItemPedido _itemPedido;

        private Desconto[] _descontosDePolitica;
        private decimal _cotacao;
        private decimal[] _descontosEAcrescimosDoVendedor;
        private Desconto[] _descontosDePromocao;
        private decimal? _aliquotaST;
        private Quantidade _quantidade;

        private List<ModeloItemPedido> _itens;
        private readonly bool _temAcessoAoRecursoDeConfiguracaoSt;
        private readonly bool _temAcessoAoBetaDeCasasDecimais;
        private readonly bool _temAcessoAoRecursoDeSaldoFlex;

        private readonly ObterConfiguracaoICMSSTUsecase _obterConfiguracaoIcmsstUsecase;
        private readonly int? _excecaoFiscalId;

        private readonly ITabelaPrecoGateway _tabelaPrecoGateway;
        private readonly IProdutoTabelaPrecoGateway _produtoTabelaPrecoGateway;
        private readonly IProdutoGateway _produtoGateway;

        /// <summary>
        /// Starts every override field from the item's current value. A field no setter touches
        /// therefore keeps the item's value in Build.
        /// </summary>
        public ModeloPedidoBuilder(ModeloPedido pedido, ModeloItemPedido itemPedido)
        {
            _pedido = pedido;
            _itemPedido = itemPedido;
            _descontosDePolitica = itemPedido._descontosDePolitica;
            _cotacao = itemPedido.CotacaoMoeda;
            _descontosEAcrescimosDoVendedor = _itemPedido._descontosVendedor;
            _descontosDePromocao = itemPedido._descontosDePromocao;
            _aliquotaST = itemPedido._aliquotaProdutoST;
            _quantidade = itemPedido.Quantidade;
        }

        /// <summary>
        /// The ToList copy lets AlterarQuantidadeProduto add, replace and remove items without
        /// changing the order's own collection until BuildItens. This constructor leaves
        /// _itemPedido unset, so it pairs with AlterarQuantidadeProduto and BuildItens.
        /// </summary>
        public ModeloPedidoBuilder(
            ModeloPedido pedido,
            string clienteSuframa,
            int? excecaoFiscalId,
            bool temAcessoAoRecursoDeConfiguracaoSt,
            bool temAcessoAoBetaDeCasasDecimais,
            bool temAcessoAoRecursoDeSaldoFlex,
            ObterConfiguracaoICMSSTUsecase obterConfiguracaoIcmsstUsecase,
            ITabelaPrecoGateway tabelaPrecoGateway,
            IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway,
            IProdutoGateway produtoGateway
        )
        {
            _pedido = pedido;
            _itens = pedido.Itens.ToList();
            _clienteSuframa = clienteSuframa;
            _excecaoFiscalId = excecaoFiscalId;
            _temAcessoAoRecursoDeConfiguracaoSt = temAcessoAoRecursoDeConfiguracaoSt;
            _temAcessoAoBetaDeCasasDecimais = temAcessoAoBetaDeCasasDecimais;
            _temAcessoAoRecursoDeSaldoFlex = temAcessoAoRecursoDeSaldoFlex;
            _obterConfiguracaoIcmsstUsecase = obterConfiguracaoIcmsstUsecase;
            _tabelaPrecoGateway = tabelaPrecoGateway;
            _produtoTabelaPrecoGateway = produtoTabelaPrecoGateway;
            _produtoGateway = produtoGateway;
        }

        /// <summary>
        /// Matches on item Id. For an item already present, a positive quantity replaces it at the
        /// same index and zero or less removes it. For an unknown Id, zero or less does nothing and
        /// a positive quantity builds a new item from the catalog entry and appends it. For
        /// example, (7, qty 0) removes item 7, and an unknown Id 9 with qty 3 adds a new item 9 at
        /// the end. Returns this so calls can be chained before BuildItens.
        /// </summary>
        public ModeloPedidoBuilder AlterarQuantidadeProduto(int itemId, (ItemCatalogo, decimal) tupla)
        {
            var existe = _itens.Any(item => item.Id == itemId);
            
            if (existe)
            {
                // If several items share the Id, only the first match is edited.
                var item = _itens.First(item => item.Id == itemId);
                var index = _itens.IndexOf(item);

                // remover o item caso recebermos um quantidade zero
                if (tupla.Item2 > 0)
                {
                    // Writing back at the same index keeps the item's position in the list.
                    _itens[index] = item.AlterarQuantidade(new Quantidade(tupla.Item2));
                }
                else
                {
                    _itens.RemoveAt(index);
                }
            }
            else
            {
                // An unknown item with no quantity is ignored instead of being added at zero.
                if (tupla.Item2 <= 0) return this;
                
                var itemCatalogo = tupla.Item1;
                var itemPedido = itemCatalogo.ItemPedido;
                var produtoCatalogo = itemCatalogo.Produto;

                // A null stock balance from the catalog becomes 0.
                var produto = new ModeloProduto(
                    produtoCatalogo.ID,
                    produtoCatalogo.Codigo, 
                    produtoCatalogo.Nome,
                    produtoCatalogo.Unidade, 
                    produtoCatalogo.Multiplo, 
                    produtoCatalogo.PesoDimensoesUnitario,
                    produtoCatalogo.PesoBruto, 
                    produtoCatalogo.IPI, 
                    produtoCatalogo.TipoIPI, 
                    produtoCatalogo.ST, 
                    produtoCatalogo.Altura, 
                    produtoCatalogo.Largura, 
                    produtoCatalogo.Comprimento, 
                    produtoCatalogo.PrecoTabela,
                    produtoCatalogo.SaldoEstoque ?? 0,
                    produtoCatalogo.Tipo,
                    produtoCatalogo.ProdutoAgregadorId,
                    produtoCatalogo.PrecosEspecificos,
                    produtoCatalogo.Observacao,
                    produtoCatalogo.VersaoGrade
                );
                
                // Each applied rule becomes one Desconto taken from the first tier of its
                // Escalonamento, so a rule with no tiers makes First throw.
                var descontos = produtoCatalogo.RegrasAplicadas.Select(regra => new Desconto(
                    regra.ID,
                    regra.Escalonamento.First().Desconto,
                    true
                )).ToArray();

                // A missing NCM is looked up as 0. The lookup also uses the client's state and the
                // fiscal exception given to the constructor.
                var configuracaoIcmsst = _obterConfiguracaoIcmsstUsecase.Executar(null,
                    produtoCatalogo.NCMID.GetValueOrDefault(), _pedido.Cliente.Estado, _excecaoFiscalId);
                
                // When no ICMS-ST configuration is found, the item gets null instead of a
                // converted model.
                var configIcmsst = configuracaoIcmsst == null
                    ? (ConfiguracaoIcmsSt?) null
                    : Helper.ConverterParaConfiguracaoIcmsStModelo(configuracaoIcmsst);

                // Passes the order's profitability configuration Id, or null when the order has
                // none.
                var configuracaoRentabilidade =
                    Helper.ObterConfiguracaoRentabilidade(_pedido.EmpresaId, _pedido.ConfiguracaoRentabilidade?.Id);
                
                var tabelaPrecoModelo = Helper.ObterModeloTabelaPreco(_tabelaPrecoGateway, _produtoTabelaPrecoGateway, itemPedido.TabelaPrecoID, itemPedido.ProdutoID);
                
                // When no aggregator is found, its code and name stay null on the item.
                var produtoAgregador = Helper.ObterProdutoAgregador(itemPedido.ProdutoAgregadorId, _produtoGateway);

                var produtoAgregadorCodigo = produtoAgregador?.Codigo;
                var produtoAgregadorNome = produtoAgregador?.Nome;

                // The new item takes the caller's itemId. The catalog rule discounts go in the
                // slot that Build fills with promotion discounts. Seller discounts and the two
                // other discount arrays start empty, freight starts at 0 and additional
                // information starts as an empty string.
                var item = new ModeloItemPedido(
                    itemId,
                    _pedido.Id,
                    produto,
                    tabelaPrecoModelo,
                    itemPedido.CotacaoMoeda,
                    new Quantidade(tupla.Item2),
                    Array.Empty<decimal>(),
                    descontos,
                    Array.Empty<Desconto>(),
                    Array.Empty<Desconto>(),
                    produtoCatalogo.Moeda,
                    itemPedido.PrecoFinal,
                    produtoCatalogo.IPI ?? 0,
                    produtoCatalogo.TipoIPI,
                    0,
                    _temAcessoAoRecursoDeSaldoFlex,
                    string.Empty,
                    itemPedido.Ordem,
                    produtoCatalogo.PrecoMinimo,
                    _temAcessoAoBetaDeCasasDecimais,
                    _temAcessoAoRecursoDeConfiguracaoSt,
                    produtoCatalogo.ST,
                    itemPedido.ProdutoGradeSnapshotID,
                    itemPedido.GrupoGrades,
                    configuracaoRentabilidade,
                    produtoAgregadorCodigo,
                    produtoAgregadorNome,
                    configIcmsst,
                    _clienteSuframa,
                    itemPedido.CategoriaId);
             
                _itens.Add(item);
            }
            return this;
        }

        /// <summary>
        /// Each Alterar…DoItem setter only replaces one field. Nothing is recalculated until Build
        /// creates the new item from these fields.
        /// </summary>
        public ModeloPedidoBuilder AlterarDescontosDePoliticaDoItem(Desconto[] descontos)
        {
            _descontosDePolitica = descontos;
            return this;
        }

        public ModeloPedidoBuilder AlterarCotacaoDoItem(decimal cotacao)
        {
            _cotacao = cotacao;
            return this;
        }

        public ModeloPedidoBuilder AlterarDescontosDoVendedorDoItem(decimal[] descontosEAcrescimosDoVendedor)
        {
            _descontosEAcrescimosDoVendedor = descontosEAcrescimosDoVendedor;
            return this;
        }

        public ModeloPedidoBuilder AlterarDescontosDePromocaoDoItem(Desconto[] descontosDePromocao)
        {
            _descontosDePromocao = descontosDePromocao;
            return this;
        }

        /// <summary>
        /// A value set here replaces any null ST rate copied from the item.
        /// </summary>
        public ModeloPedidoBuilder AlterarAliquotaSTDoItem(decimal aliquotaST)
        {
            _aliquotaST = aliquotaST;
            return this;
        }

        public ModeloPedidoBuilder AlterarQuantidadeDoItem(Quantidade quantidade)
        {
            _quantidade = quantidade;
            return this;
        }

        /// <summary>
        /// Finds the item's index in the order by Id and builds a replacement item. The override
        /// fields take the slots for rate, quantity, discounts and ST rate, and all other values
        /// come from the original item. The fourth discount array is always empty.
        /// </summary>
        public (ModeloPedido, ModeloItemPedido) Build()
        {
            var (index, _) = _pedido.ObterItemEIndicePorId(_itemPedido.Id);

            var itemAtualizado = new ModeloItemPedido(
                _itemPedido.Id,
                _itemPedido.PedidoId,
                _itemPedido.Produto,
                _itemPedido.TabelaPreco,
                _cotacao,
                _quantidade,
                _descontosEAcrescimosDoVendedor,
                _descontosDePromocao,
                _descontosDePolitica,
                Array.Empty<Desconto>(),
                _itemPedido.Moeda,
                _itemPedido.PrecoFinal,
                _itemPedido.Ipi,
                _itemPedido.TipoIpi,
                _itemPedido.ValorFreteUnitario,
                _itemPedido.PossuiSaldoFlex,
                _itemPedido.InformacoesAdicionais,
                _itemPedido.Ordem,
                _itemPedido.PrecoMinimo,
                _itemPedido._temAcessoAoBetaDeCasasDecimais,
                _itemPedido._temAcessoAoRecursoConfiguracaoST,
                _aliquotaST,
                _itemPedido.ProdutoGradeSnapshotID,
                _itemPedido.GrupoGrade,
                _itemPedido._configuracaoRentabilidade,
                _itemPedido.ProdutoAgregadorCodigo,
                _itemPedido.ProdutoAgregadorNome,
                _itemPedido.ConfiguracaoIcmsSt,
                _itemPedido._clienteSuframa,
                _itemPedido.CategoriaId
            );

            // Returns the pair produced by the order's replace-at-index call.
            return _pedido.AlterarItemNoModeloDoPedido(index, itemAtualizado);
        }
        
        /// <summary>
        /// The working list becomes an array and replaces the order's full item set.
        /// </summary>
        public ModeloPedido BuildItens()
        {
            return _pedido.AlterarItensNoModeloDoPedido(_itens.ToArray());
        }
    }
}
