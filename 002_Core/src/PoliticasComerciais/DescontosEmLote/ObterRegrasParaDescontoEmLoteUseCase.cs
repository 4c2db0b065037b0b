/*
 * Builds the policy view models for an order's batch-discount screen. Executar first prepares the
 * order, then runs CalculadoraDeDesconto.ProcessarPoliticas over the order's policies. From the
 * evaluated rules it keeps only those applied to the processed order's items and marked Editavel,
 * drops repeated rule ids, and passes the rest to PoliticaViewModelFactory. The async overloads
 * wrap the synchronous path in AppTask.Run and await it.
 */
using Core.Pedidos;
using Core.PoliticasComerciais.Factories;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Threading.Tasks;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class ObterRegrasParaDescontoEmLoteUseCase
    {
        private readonly PrepararPedidoParaACalculadoraDeDescontos _prepararPedidoParaACalculadoraDeDescontos;
        private readonly CalculadoraDeDesconto _calculadoraDeDesconto;

        public ObterRegrasParaDescontoEmLoteUseCase(PrepararPedidoParaACalculadoraDeDescontos prepararPedidoParaACalculadoraDeDescontos, CalculadoraDeDesconto calculadoraDeDesconto)
        {
            _prepararPedidoParaACalculadoraDeDescontos = prepararPedidoParaACalculadoraDeDescontos;
            _calculadoraDeDesconto = calculadoraDeDesconto;
        }

        public List<PoliticaViewModel> Executar(int pedidoId)
        {
            // Loads the order through the shared MobileBD.bd connection, then takes the Pedido
            // path.
            Pedido pedido = MobileBD.bd.GetItem<Pedido>(pedidoId);
            return Executar(pedido);
        }

        public async Task<List<PoliticaViewModel>> ExecutarAsync(int pedidoId)
        {
            return await AppTask.Run(() => Executar(pedidoId));
        }

        public List<PoliticaViewModel> Executar(Pedido pedido)
        {
            IPedido pedidoAtualizado = _prepararPedidoParaACalculadoraDeDescontos.Executar(pedido);
            // Applied rules are looked up on pedidoProcessado, not pedidoAtualizado, so the filter
            // sees the items' rule lists as they stand after processing.
            var (pedidoProcessado, regrasAvaliadas) = _calculadoraDeDesconto.ProcessarPoliticas(pedidoAtualizado.PoliticasDoPedido, pedidoAtualizado);

            var politicas = PoliticaViewModelFactory.MakeFromRegrasAvaliadasParaDescontosEmLote(
                IgnorarDuplicadas(
                    ObterSomenteEditaveis(
                        ObterSomenteAplicadas(pedidoProcessado, regrasAvaliadas)
                    )
                    )
                );
            return politicas.ToList();
        }

        public async Task<List<PoliticaViewModel>> ExecutarAsync(Pedido pedido)
        {
            return await AppTask.Run(() => Executar(pedido));
        }

        private static IEnumerable<RegraAvaliada> ObterSomenteAplicadas(IPedido pedidoAtualizado,
            ItemPedidoRegrasAvaliadas regrasAvaliadas)
        {
            return regrasAvaliadas.ObterSomenteAplicadas(pedidoAtualizado);
        }

        private static IEnumerable<RegraAvaliada> ObterSomenteEditaveis(IEnumerable<RegraAvaliada> regrasAvaliadasAplicadas)
        {
            return regrasAvaliadasAplicadas.Where(r => r.Regra.Editavel); 
        }

        private static IEnumerable<RegraAvaliada> IgnorarDuplicadas(IEnumerable<RegraAvaliada> regrasAvaliadasAplicadas)
        {
            // The same rule applied to several items appears once per item. Grouping by RegraId
            // keeps the first occurrence, in first-seen order. Example: rule 12 applied on items A
            // and B yields only A's entry.
            return regrasAvaliadasAplicadas
                .GroupBy(r => r.Regra.RegraId)
                .Select(g => g.First());
        }
    }
}
