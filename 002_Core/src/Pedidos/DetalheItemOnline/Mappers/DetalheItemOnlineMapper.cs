/*
 * Turns a stored order and one of its items into the model for the online item-detail screen,
 * formatting prices, quantities, taxes and discounts as display strings. Map gathers the grid rows
 * first and then fills the model, reading most formatted values from the order or the item. Grid
 * rows take one of two shapes. For GradeV3 items they list the order items in the same grid group;
 * for other items they list grid combinations with a positive quantity. Policy and promotion
 * discounts map the same way, differing only in the decimal-places setting used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Pedidos.DetalheItemOnline.Models;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.Rentabilidade;
using Core.PoliticasComerciais;
using Core.Produtos.Grades;
using Core.Produtos.Imagens;
using Core.SaldoFlex.Usecases;

namespace Core.Pedidos.DetalheItemOnline.Mappers
{
   public static class DetalheItemOnlineMapper
   {
      /// <summary>
      /// When itemProdutoAgregadorId is given, it replaces the item's product ID for the image
      /// lookup; an aggregator product name likewise takes precedence over the product name.
      /// </summary>
      public static DetalheItemOnlineModel Map(
         ModeloPedido pedido,
         ModeloItemPedido itemPedido,
         ModeloPedidoInformacoesAdicionais modeloPedidoInformacoesAdicionais,
         int? itemProdutoAgregadorId)
      {
         
         // Built first because the model stores the list and also uses its count.
         var itens = ObterListaItensGrade(pedido, itemPedido);

         string tabelaPrecoComMoeda = itemPedido.ProdutoPrecoTabelaComMoeda;
         string tabelaPrecoNome = itemPedido.TabelaPreco.Nome;
         
         // The title reads Pedido when the order is generated and Orçamento otherwise, followed by
         // the order number. ExibirRentabilidade is true only when the product has no specific
         // prices. TipoTotal becomes e.g. "Total (CX)" when a unit is set, and plain "Total" when
         // the unit is null, empty or blank. DescontoCupomEcommerce is always null here.
         // DeveExibirBotaoVerMais is true only for GradeV3 items with more than five rows; six
         // rows set it, five do not.
         return new DetalheItemOnlineModel
         {
            TituloTela = pedido.Gerado
               ? $"Pedido #{modeloPedidoInformacoesAdicionais.Numero}"
               : $"Orçamento #{modeloPedidoInformacoesAdicionais.Numero}",
            CaminhoDaImagem = new ObterCaminhoDaImagemDoProduto().Executar(itemProdutoAgregadorId ?? itemPedido.ProdutoId),
            ProdutoNome = itemPedido.ProdutoAgregadorNome ?? itemPedido.ProdutoNome,
            ProdutoCodigo = itemPedido.ProdutoCodigo,
            VersaoGrade = itemPedido.Quantidade.VersaoGrade,
            PrecoLiquido = pedido.PrecoLiquidoMedioFormatadoComMoedaDoItem(itemPedido),
            Rentabilidade = itemPedido.Rentabilidade,
            ExibirRentabilidade = !itemPedido.Produto.PrecosEspecificos,
            PrecoTabela = $"{tabelaPrecoComMoeda} - {tabelaPrecoNome}",
            Tributacoes = pedido.TributacoesFormatadasDoItem(itemPedido),
            Observacao = itemPedido.Produto.Observacao,
            InformacoesAdicionais = itemPedido.InformacoesAdicionais,
            Cotacao = itemPedido.CotacaoMoedaFormatado,
            SaldoFlex = itemPedido.SaldoFlexFormatado,
            TipoTotal = string.IsNullOrWhiteSpace(itemPedido.Unidade) ? "Total" : $"Total ({itemPedido.Unidade})",
            QuantidadeTotal = pedido.QuantidadeFormatadaDoItem(itemPedido),
            SubTotal = pedido.SubtotalDoItemComMoeda(itemPedido),
            DescontoDaPolitica = ObterListaDescontoPolitica(itemPedido),
            DescontoDaPromocao = ObterListaDescontoPromocao(itemPedido),
            DescontosEAcrescimosDoVendedor = itemPedido.DescontosEAcrescimosDoVendedorFormatado(),
            DescontoCupomEcommerce = null,
            ItensGrade = itens,
            ProdutoMoeda = itemPedido.Moeda,
            PossuiAcessoAoSaldoFlex = PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(pedido),
            DeveExibirBotaoVerMais = itemPedido.VersaoGrade == VersaoGrade.GradeV3 && itens.Count > 5,
            ModeloPedido = pedido,
            ModeloItemPedido = itemPedido
         };
      }
      private static List<DetalheItemGradeModel> ObterListaItensGrade(ModeloPedido pedido, ModeloItemPedido itemPedido)
      {
         if (itemPedido.VersaoGrade == VersaoGrade.GradeV3)
         {
            // Each item in the grid group keeps its own profitability only when its product has
            // specific prices; otherwise it gets NaoExibir.
            return pedido.ItensDeGrade(itemPedido.GrupoGrade)
               .Select(item => new DetalheItemGradeModel
               {
                  Nome = item.ProdutoNome,
                  TipoRentabilidade = item.Produto.PrecosEspecificos
                     ? item.Rentabilidade
                     : RentabilidadeEnum.NaoExibir,
                  Preco = item.PrecoLiquidoFormatadoComMoeda,
                  Quantidade = item.QuantidadeFormatada,
                  PrecosEspecificos = item.Produto.PrecosEspecificos
               })
               .ToList();
         }
         else
         {
            // Combinations with zero quantity are dropped, and commas in the spelled-out grid name
            // become " • ". Price and profitability stay unset on these rows.
            return itemPedido.Quantidade.QuantidadeGrade
               .Where(item => item.Quantidade > decimal.Zero)
               .Select(item => new DetalheItemGradeModel
               {
                  Nome = new GradesKey(item.GradesIDs)
                     .NomeExtenso()
                     .Replace(",", " • "),
                  Quantidade = CasasDecimais.CamposDoItemDoPedido.Quantidade.Apresentar(item.Quantidade)
               })
               .ToList();
         }
      }

      private static List<DetalheItemDescontoModel> ObterListaDescontoPolitica(ModeloItemPedido itemPedido)
      {
         // One row per policy discount: the label comes from the policy name and maximum, and the
         // value is the applied discount with its symbol.
         return itemPedido.DescontosDePolitica
            .Select(item => new DetalheItemDescontoModel
            {
               DescontoLabel = PoliticaPresenter.ObterLabelDoDesconto(item.PoliticaNome, item.DescontoMaximo),
               DescontoValor = CasasDecimais.CamposDoItemDoPedido.DescontoDePolitica.ApresentarComSimbolo(item.DescontoAplicado)
            })
            .ToList();
      }
        
      private static List<DetalheItemDescontoModel> ObterListaDescontoPromocao(ModeloItemPedido itemPedido)
      {
         // Same mapping as the policy list, but the value uses the promotion decimal-places
         // setting.
         return itemPedido.DescontosDePromocao
            .Select(item => new DetalheItemDescontoModel
            {
               DescontoLabel = PoliticaPresenter.ObterLabelDoDesconto(item.PoliticaNome, item.DescontoMaximo),
               DescontoValor = CasasDecimais.CamposDoItemDoPedido.DescontoDePromocao.ApresentarComSimbolo(item.DescontoAplicado)
            })
            .ToList();
      }
   }
}
