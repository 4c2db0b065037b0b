/*
 * Recomputes an order's discount policies and gathers, per item, the evaluated rules that can be
 * suggested. The order is prepared, passed through the discount calculator, then given a new
 * rentability and total; only after that are the items walked, each pairing the rules already
 * applied to it with the rules the calculator evaluated for it and keeping the suggestible ones.
 * Every item's suggestions accumulate in the one Resultado returned with the updated order.
 */
using Core.Infraestrutura.Threading.Tasks;
using Core.Pedidos;
using Core.Pedidos.Calculos;
using Core.Pedidos.Rentabilidade;
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Usecases
{
    public class AtualizarPoliticasDeDescontoEObterSugestoesDoPedido
    {
        private readonly PrepararPedidoParaACalculadoraDeDescontos _prepararPedidoParaACalculadoraDeDescontos;
        private readonly CalculadoraDeDesconto _calculadoraDeDesconto;
        private readonly DeterminarRentabilidadeDoPedidoUsecase _determinarRentabilidadeDoPedidoUsecase;
        public AtualizarPoliticasDeDescontoEObterSugestoesDoPedido(
            PrepararPedidoParaACalculadoraDeDescontos prepararPedidoParaACalculadoraDeDescontos,
            CalculadoraDeDesconto calculadoraDeDesconto,
            DeterminarRentabilidadeDoPedidoUsecase determinarRentabilidadeDoPedidoUsecase
        )
        {
            _prepararPedidoParaACalculadoraDeDescontos = prepararPedidoParaACalculadoraDeDescontos;
            _calculadoraDeDesconto = calculadoraDeDesconto;
            _determinarRentabilidadeDoPedidoUsecase = determinarRentabilidadeDoPedidoUsecase;
        }
        public Resultado Executar(IPedido pedidoOriginal)
        {
            var (pedidoAtualizado, regrasAvaliadas) = ExecutarCalculadoraDeDesconto(pedidoOriginal);

            // Comes after the calculator so rentability and total are worked out from the items as
            // the calculator left them.
            AtualizarRentabilidadeETotal(pedidoAtualizado);

            var resultado = new Resultado(pedidoAtualizado);

            // Walks the updated order's items, since those carry the rules the calculator applied.
            foreach (var itemPedido in pedidoAtualizado.Itens)
            {
                var (regrasAplicadas, regrasAvaliadasItem) = SepararRegrasAplicadasDasRegrasAvaliadas(itemPedido, regrasAvaliadas);
                var regrasAvaliadasSugeriveis = FiltrarRegrasAvaliadasSugeriveis(regrasAplicadas, regrasAvaliadasItem).ToList();
                resultado.Sugestoes.AdicionarRegras(regrasAvaliadasSugeriveis);
            }

            return resultado;
        }

        private (IPedido, ItemPedidoRegrasAvaliadas) ExecutarCalculadoraDeDesconto(IPedido pedidoOriginal)
        {
            // Passes null as the new item, unlike the use cases that price an item being added.
            var pedidoPreparado = _prepararPedidoParaACalculadoraDeDescontos.Executar(pedidoOriginal, null);
            return _calculadoraDeDesconto.ProcessarPoliticas(pedidoPreparado.PoliticasDoPedido, pedidoPreparado);
        }
        private void AtualizarRentabilidadeETotal(IPedido pedidoAtualizado)
        {
            pedidoAtualizado.Rentabilidade = (int) _determinarRentabilidadeDoPedidoUsecase.Executar(pedidoAtualizado.Itens, pedidoAtualizado.ConfiguracaoRentabilidadeID);
            pedidoAtualizado.Total = ObterTotal.DoPedido(pedidoAtualizado);
        }
        private (IEnumerable<IRegraItemPedido> regrasAplicadas, IEnumerable<RegraAvaliada> regrasAvaliadas) SepararRegrasAplicadasDasRegrasAvaliadas(IItemPedido itemPedido, ItemPedidoRegrasAvaliadas regrasAvaliadas)
        {
            var regrasAplicadas = itemPedido.RegrasItemPedidoPolitica;

            // An item with no evaluated rules gets an empty array, so the filter still runs for
            // it.
            if (!regrasAvaliadas.PossuiRegrasAvaliadasDoItemPedido(itemPedido)) {
                return (regrasAplicadas, regrasAvaliadas: new RegraAvaliada[0]);
            }

            var regrasAvaliadasItem =  regrasAvaliadas[itemPedido];
            return (regrasAplicadas, regrasAvaliadasItem);
        }
        private IEnumerable<RegraAvaliada> FiltrarRegrasAvaliadasSugeriveis(IEnumerable<IRegraItemPedido> regrasAplicadas, IEnumerable<RegraAvaliada> regrasAvaliadas)
        {
            return CalculadoraDeSugestoes.ObterRegrasSugeriveis(regrasAplicadas, regrasAvaliadas);
        }

        public class Resultado
        {
            public IPedido PedidoAtualizado { get; }
            /// <summary>
            /// Starts empty and collects the suggestions of every item across the loop in Executar.
            /// </summary>
            public ItemPedidoRegrasAvaliadas Sugestoes { get; } = new ItemPedidoRegrasAvaliadas();
            public Resultado(IPedido pedidoAtualizado)
            {
                PedidoAtualizado = pedidoAtualizado;
            }
            /// <summary>
            /// Lets callers write var (pedido, sugestoes) = resultado.
            /// </summary>
            public void Deconstruct(out IPedido pedidoAtualizado, out ItemPedidoRegrasAvaliadas sugestoes)
            {
                pedidoAtualizado = PedidoAtualizado;
                sugestoes = Sugestoes;
            }
        }
    }
}
