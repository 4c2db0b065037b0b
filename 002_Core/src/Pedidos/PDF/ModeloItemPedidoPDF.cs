/*
 * Builds a read-only, JSON-serialisable snapshot of one order item for PDF output, filled once by
 * the constructor. Most values are copied straight from the ItemPedido. The catalog Produto only
 * decides the in-stock/out-of-stock split and whether the product id is exposed. The product code
 * and image URL are resolved differently depending on whether the item belongs to an aggregator
 * product. Only Id has a setter, so every other value is fixed after construction, and each
 * JsonProperty name sets the key written when serialised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Core.Produtos;

namespace Core.Pedidos.PDF
{
	public record ModeloItemPedidoPDF
	{
		int _Id;

		[JsonProperty(PropertyName = "id")]
		public int Id { get => _Id; set => _Id = value; }

		decimal _PrecoTabelaPadrao;

		[JsonProperty(PropertyName = "preco_tabela_padrao")]
		public decimal PrecoTabelaPadrao => _PrecoTabelaPadrao;

		decimal _CotacaoMoeda;

		[JsonProperty(PropertyName = "cotacao_moeda")]
		public decimal CotacaoMoeda => _CotacaoMoeda;

		string _Moeda;

		[JsonProperty(PropertyName = "moeda")]
		public string Moeda => _Moeda;

		decimal _PrecoFinal;

		[JsonProperty(PropertyName = "preco_final")]
		public decimal PrecoFinal => _PrecoFinal;

		decimal _Quantidade;

		[JsonProperty(PropertyName = "quantidade")]
		public decimal Quantidade => _Quantidade;

		string _InformacoesAdicionais;

		[JsonProperty(PropertyName = "informacoes_adicionais")]
		public string InformacoesAdicionais => _InformacoesAdicionais;

		string _Grade;

		[JsonProperty(PropertyName = "grade_string")]
		public string Grade => _Grade;

		string _ImagemPrincipalUrl;

		[JsonProperty(PropertyName = "produto_imagem_principal_url")]
		public string ImagemPrincipalUrl => _ImagemPrincipalUrl;

		string _Unidade;

		[JsonProperty(PropertyName = "unidade")]
		public string Unidade => _Unidade;

		/// <summary>
		/// Stays null unless the order is generated and a catalog product was passed, so consumers
		/// must treat null as "not computed" rather than zero.
		/// </summary>
		decimal? _QuantidadeEstoque;

		[JsonProperty(PropertyName = "quantidade_estoque")]
		public decimal? QuantidadeEstoque => _QuantidadeEstoque;

		/// <summary>
		/// Paired with QuantidadeEstoque; the two are null together or both set, and when set they
		/// add up to Quantidade when the stock balance is not negative.
		/// </summary>
		decimal? _QuantidadeSemEstoque;

		[JsonProperty(PropertyName = "quantidade_sem_estoque")]
		public decimal? QuantidadeSemEstoque => _QuantidadeSemEstoque;

		List<decimal> _DescontosDePromocoes;

		[JsonProperty(PropertyName = "descontos_de_promocoes")]
		public List<decimal> DescontosDePromocoes => _DescontosDePromocoes;

		List<decimal> _DescontosDePoliticas;

		[JsonProperty(PropertyName = "descontos_de_politicas")]
		public List<decimal> DescontosDePoliticas => _DescontosDePoliticas;

		List<decimal> _PercentuaisDeDesconto;

		[JsonProperty(PropertyName = "percentuais_de_desconto")]
		public List<decimal> PercentuaisDeDesconto => _PercentuaisDeDesconto;

		decimal _PrecoFinalReal;

		[JsonProperty(PropertyName = "preco_final_real")]
		public decimal PrecoFinalReal => _PrecoFinalReal;

		decimal _ST;

		[JsonProperty(PropertyName = "st")]
		public decimal St => _ST;

		decimal _ValorUnitarioComImpostos;

		[JsonProperty(PropertyName = "valor_unitario_com_impostos")]
		public decimal ValorUnitarioComImpostos => _ValorUnitarioComImpostos;

		decimal _Subtotal;

		[JsonProperty(PropertyName = "subtotal")]
		public decimal Subtotal => _Subtotal;

		/// <summary>
		/// Left at 0 when the catalog product is flagged CadastradoOffline.
		/// </summary>
		int _ProdutoId;

		[JsonProperty(PropertyName = "produto_id")]
		public int ProdutoId => _ProdutoId;

		string _ProdutoCodigo;

		[JsonProperty(PropertyName = "produto_codigo")]
		public string ProdutoCodigo => _ProdutoCodigo;

		string _ProdutoNome;

		[JsonProperty(PropertyName = "produto_nome")]
		public string ProdutoNome => _ProdutoNome;

		decimal? _ProdutoLargura;

		[JsonProperty(PropertyName = "produto_largura")]
		public decimal? ProdutoLargura => _ProdutoLargura;

		decimal? _ProdutoComprimento;

		[JsonProperty(PropertyName = "produto_comprimento")]
		public decimal? ProdutoComprimento => _ProdutoComprimento;

		decimal? _ProdutoAltura;

		[JsonProperty(PropertyName = "produto_altura")]
		public decimal? ProdutoAltura => _ProdutoAltura;

		/// <summary>
		/// Holds a boolean as 1 or 0; it stays 0 when the item's flag is null.
		/// </summary>
		int _ProdutoPesoDimensoesUnitario;

		[JsonProperty(PropertyName = "produto_peso_dimensoes_unitario")]
		public int ProdutoPesoDimensoesUnitario => _ProdutoPesoDimensoesUnitario;

		decimal _ProdutoMultiplo;

		[JsonProperty(PropertyName = "produto_multiplo")]
		public decimal ProdutoMultiplo => _ProdutoMultiplo;

		decimal _ProdutoPrecoTabela;

		[JsonProperty(PropertyName = "produto_preco_tabela")]
		public decimal ProdutoPrecoTabela => _ProdutoPrecoTabela;

		string _ProdutoTipoIpi;

		[JsonProperty(PropertyName = "produto_tipo_ipi")]
		public string ProdutoTipoIpi => _ProdutoTipoIpi;

		decimal _ProdutoPesoBruto;

		[JsonProperty(PropertyName = "produto_peso_bruto")]
		public decimal ProdutoPesoBruto => _ProdutoPesoBruto;

		int? _ProdutoCategoriaId;

		[JsonProperty(PropertyName = "produto_categoria_id")]
		public int? ProdutoCategoriaId => _ProdutoCategoriaId;

		string _ProdutoObservacoes;

		[JsonProperty(PropertyName = "produto_observacoes")]
		public string ProdutoObservacoes => _ProdutoObservacoes;

		string _ProdutoNomeGrade;

		[JsonProperty(PropertyName = "produto_nome_grade")]
		public string ProdutoNomeGrade => _ProdutoNomeGrade;

		string _QuantidadeGradeString;

		[JsonProperty(PropertyName = "quantidade_grade_string")]
		public string QuantidadeGradeString => _QuantidadeGradeString;

		decimal? _ProdutoIpi;

		[JsonProperty(PropertyName = "produto_ipi")]
		public decimal? ProdutoIpi => _ProdutoIpi;

		decimal _TotalEmProdutos;

		[JsonProperty(PropertyName = "total_em_produtos")]
		public decimal TotalEmProdutos => _TotalEmProdutos;

		int? _ProdutoAgregadorId;

		[JsonProperty(PropertyName = "produto_agregador_id")]
		public int? ProdutoAgregadorId => _ProdutoAgregadorId;

		/// <summary>
		/// Set only for items that have a ProdutoAgregadorId; otherwise null.
		/// </summary>
		string _GrupoGrades;

		[JsonProperty(PropertyName = "grupo_grades")]
		public string GrupoGrades => _GrupoGrades;

		public ModeloItemPedidoPDF(Produto produto, ItemPedido itemPedido, bool pedidoGerado, Dictionary<int, string> produtosImagens, Produto produtoAgregador)
		{
			Id = itemPedido.ID;

			_PrecoTabelaPadrao = itemPedido.ProdutoPrecoTabelaPadrao;

			_CotacaoMoeda = itemPedido.CotacaoMoeda;

			_Moeda = itemPedido.ProdutoMoeda;

			_PrecoFinal = itemPedido.PrecoFinal;

			_Quantidade = itemPedido.Quantidade;

			_InformacoesAdicionais = itemPedido.InformacoesAdicionais;

			// Never assigned anything else here, so grade_string always serialises as null.
			_Grade = null;

			_Unidade = itemPedido.ProdutoUnidade;

			// Splits the ordered quantity by the stock balance, with a null balance counted as 0.
			// For example, quantity 10 and balance 4 gives 4 in stock and 6 without stock. A
			// balance of 15 gives 10 and 0, and a null balance gives 0 and 10.
			if (pedidoGerado && produto != null)
			{
				_QuantidadeEstoque = Math.Min(itemPedido.Quantidade, produto.SaldoEstoque ?? 0);

				_QuantidadeSemEstoque = Math.Max(0, itemPedido.Quantidade - (produto.SaldoEstoque ?? 0));
			}

			// ToList gives this snapshot its own list instances for the two discount sequences.
			_DescontosDePromocoes = itemPedido.DescontosDePromocoes.ToList();

			_DescontosDePoliticas = itemPedido.DescontosDePoliticas.ToList();

			_PercentuaisDeDesconto = itemPedido.Descontos;

			_PrecoFinalReal = itemPedido.PrecoFinalReal;

			_ST = itemPedido.ST ?? 0;

			// Per-unit value including taxes, for example subtotal 150 over quantity 4 gives 37.5.
			// A zero quantity makes this decimal division throw DivideByZeroException.
			_ValorUnitarioComImpostos = itemPedido.Subtotal / itemPedido.Quantidade;

			_Subtotal = itemPedido.Subtotal;

			// The id is kept when no catalog product was supplied, or when the supplied one was
			// not registered offline.
			if (produto == null || !produto.CadastradoOffline)
			{
				_ProdutoId = itemPedido.ProdutoID;
			}

			_ProdutoNome = itemPedido.ProdutoNome;

			_ProdutoLargura = itemPedido.ProdutoLargura;

			_ProdutoComprimento = itemPedido.ProdutoComprimento;

			_ProdutoAltura = itemPedido.ProdutoAltura;

			if (itemPedido.ProdutoPesoDimensoesUnitario != null)
			{
				_ProdutoPesoDimensoesUnitario = itemPedido.ProdutoPesoDimensoesUnitario.Value ? 1 : 0;
			}

			_ProdutoMultiplo = itemPedido.ProdutoMultiplo ?? 0;

			_ProdutoPrecoTabela = itemPedido.ProdutoPrecoTabela;

			_ProdutoTipoIpi = itemPedido.ProdutoTipoIPI;

			_ProdutoIpi = itemPedido.ProdutoIPI;

			_ProdutoPesoBruto = itemPedido.ProdutoPesoBruto ?? 0;

			// Null or 0 category falls back to 1. For example, null gives 1, 0 gives 1 and 7 stays
			// 7.
			_ProdutoCategoriaId = (itemPedido.CategoriaId ?? 0) == 0 ? 1 : (itemPedido.CategoriaId ?? 0);

			_ProdutoObservacoes = itemPedido.ProdutoObservacao;

			_QuantidadeGradeString = itemPedido.QuantidadeGradeString;

			_TotalEmProdutos = itemPedido.SubtotalSemIPIeST;

			// Aggregated items take code, grade name and image from the linked Produto, falling
			// back to the aggregator. The produtosImagens map is consulted in this branch, so it
			// must not be null here.
			if (itemPedido.ProdutoAgregadorId != null)
			{
				_ProdutoAgregadorId = itemPedido.ProdutoAgregadorId;

				_GrupoGrades = itemPedido.GrupoGrades;

				_ProdutoCodigo = itemPedido.Produto?.Codigo;

				// Reads the code just assigned through the property, so the aggregator's code is
				// used only when the item's own Produto has none.
				if (string.IsNullOrWhiteSpace(ProdutoCodigo)) _ProdutoCodigo = produtoAgregador?.Codigo;

				_ProdutoNomeGrade = itemPedido.Produto?.NomeGrade;

				if (produtosImagens.TryGetValue(itemPedido.ProdutoID, out var urlImagem))
					_ImagemPrincipalUrl = urlImagem;

				// Second lookup by the aggregator id of the item's Produto; when Produto is null
				// the key 0 is used.
				if (string.IsNullOrWhiteSpace(ImagemPrincipalUrl)
					&& produtosImagens.TryGetValue(itemPedido.Produto?.ProdutoAgregadorId ?? 0, out var urlImagemAgregador))
					_ImagemPrincipalUrl = urlImagemAgregador;
			}
			else
			{
				// Non-aggregated items use the code and image names stored on the item itself.
				_ProdutoCodigo = itemPedido.ProdutoCodigo;

				// The item's own image wins over its aggregator image; a null, empty or whitespace
				// own image falls through.
				_ImagemPrincipalUrl =
					!string.IsNullOrWhiteSpace(itemPedido.ProdutoImagemPrincipal) ?
					itemPedido.ProdutoImagemPrincipal :
					itemPedido.ProdutoAgregadorImagemPrincipal;

				// Ends the constructor once an image is known, so the dictionary lookup below
				// cannot override an image already stored on the item.
				if (!string.IsNullOrWhiteSpace(ImagemPrincipalUrl))
					return;

				// Last resort: image looked up by the item's product id; if absent, the URL stays
				// null or blank.
				if (produtosImagens.TryGetValue(itemPedido.ProdutoID, out var urlImagem))
					_ImagemPrincipalUrl = urlImagem;
			}
		}
	}
}
