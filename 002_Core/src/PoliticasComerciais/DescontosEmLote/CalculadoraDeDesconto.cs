/*
 * Recomputes an order's discount-policy rules and prices. ProcessarPoliticas first saves the
 * discounts items already carry, strips their policy rules and reprices them. Then, one policy at
 * a time, it checks the policy's rules against each item, attaches the satisfied rules (a saved
 * discount wins over the suggested one) and reprices items, freight, ST and the order total before
 * the next policy. Every evaluated rule, satisfied or not, is collected in one
 * ItemPedidoRegrasAvaliadas kept by the instance and returned with the order.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Impostos;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.Calculos;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class CalculadoraDeDesconto
    {
        public const string GrupoDoCache = "CalculadoraDeDesconto";

        private readonly CalcularAliquotaDeSTUsecase _calcularAliquotaDeSt;
        /// <summary>
        /// The same instance is cleared at each ProcessarPoliticas call and returned, so a result
        /// from an earlier call is emptied by the next call.
        /// </summary>
        private readonly ItemPedidoRegrasAvaliadas _regrasAvaliadas;

        public CalculadoraDeDesconto(CalcularAliquotaDeSTUsecase calcularAliquotaDeSt)
        {
            _calcularAliquotaDeSt = calcularAliquotaDeSt;
            _regrasAvaliadas = new ItemPedidoRegrasAvaliadas();
        }

        /// <summary>
        /// The order is changed in place. Even the early return below comes after item rules have
        /// been stripped and items repriced.
        /// </summary>
        public virtual (IPedido Pedido, ItemPedidoRegrasAvaliadas RegrasAvaliadas) ProcessarPoliticas(List<PoliticaDeDescontoStruct> politicas, IPedido pedido)
        {
            // Obtém a lista de itens e seus descontos aplicados antes de limpar a lista de regras dos itens por que preciso deles para calcular o preço do item (que é usado para calcular o total do pedido)
            var descontosDosItens = ObtemRegrasDosItensECalculaPrecoFinalDeTodosOsDescontos(pedido);

            _regrasAvaliadas.Clear();

            if (politicas.None())
                return (pedido, _regrasAvaliadas);

            Cached.Clear(GrupoDoCache);
            _regrasAvaliadas.Clear();

            // Processo de cálculo por política para não duplicar as regras (processar tudo de uma vez duplicaria caso a mesma faixa e regra esteja em mais de uma política)
            foreach (var politica in politicas)
            {
                ProcessarItens(pedido.Itens, politica.Regras, descontosDosItens);

                // Repricing after each policy means the next policy's rules are checked against
                // items that already carry this policy's discounts.
                AtualizarPrecoFinalDosItensETotalDoPedido(pedido);
            }

            Cached.Clear(GrupoDoCache);

            return (pedido, _regrasAvaliadas);
        }

        /// <summary>
        /// Keys are "ID_ProdutoID_RegraID"; item 7, product 42, rule 3 gives "7_42_3". If a key
        /// repeats, the first discount is kept. Items priced by hand are skipped entirely: their
        /// rules are neither read nor cleared, and their price is left as it is.
        /// </summary>
        private Dictionary<string, decimal> ObtemRegrasDosItensECalculaPrecoFinalDeTodosOsDescontos(IPedido pedido)
        {
            var listaItensCalculados = new Dictionary<string, decimal>();
            foreach (var item in pedido.Itens)
            {
                if (ItemTevePrecoAlteradoManualmente.Executar(item))
                    continue;

                foreach (var regra in item.RegrasItemPedidoPolitica)
                {
                    var chaveComposta = $"{item.ID}_{item.ProdutoID}_{regra.RegraID}";
                    if (!listaItensCalculados.ContainsKey(chaveComposta))
                        listaItensCalculados.Add(chaveComposta, regra.Desconto);
                }

                // Rules are cleared first, so the net price below is computed with no policy
                // discount attached.
                item.RegrasItemPedidoPolitica = new IRegraItemPedido[0];

                item.PrecoFinal = item.ProdutoPrecoTabela;
                item.PrecoFinal = ObterPrecoLiquidoDoItem.Executar(item);
            }

            AtualizarFreteUnitarioDosItens(pedido);
            AtualizarTotalDoPedido(pedido);

            return listaItensCalculados;
        }

        private void AtualizarFreteUnitarioDosItens(IPedido pedido)
        {
            // Unit freight is computed once for the whole order and then looked up per item. Each
            // item's ST is recalculated right after its freight is set.
            var freteUnitariosDosItens = ObterValorFreteUnitarioDosItens.Make().Executar(pedido);
            foreach (var item in pedido.Itens)
            {
                item.ValorFreteUnitario = FreteUnitarioDoItem.ObterValor(freteUnitariosDosItens, item);
                AtualizarAliquotaSt(pedido, item);
            }
        }

        private void AtualizarAliquotaSt(IPedido pedido, IItemPedido item)
        {
            var aliquotasSt = _calcularAliquotaDeSt.Executar(pedido, item, false); 
            item.ST = aliquotasSt.AliquotaST;
        }
        
        private void AtualizarTotalDoPedido(IPedido pedido)
        {
            pedido.Total = ObterTotal.DoPedido(pedido);
        }

        private void ProcessarItens(List<IItemPedido> itens, List<RegraDeDescontoStruct> regras, Dictionary<string, decimal> descontosDePoliticasExistente)
        {
            foreach (var item in itens)
                ProcessarRegras(regras, item, descontosDePoliticasExistente);
        }

        private void ProcessarRegras(List<RegraDeDescontoStruct> regras, IItemPedido item, Dictionary<string, decimal> descontosDePoliticasExistente)
        {
            // Rules with AplicavelAPromocoes apply to every item. Other rules are skipped for
            // items that already carry any promotion rule.
            foreach (var regra in regras.Where(regra => regra.AplicavelAPromocoes || item.RegrasItemPedidoPromocao.Any() == false))
            {
                var filtroAvaliado = regra.Filtro.Avaliar(item);

                AdicionarRegraAvaliada(regra, item, filtroAvaliado);

                if (filtroAvaliado.Satisfeito)
                    AdicionarRegraAtendida(regra, item, descontosDePoliticasExistente);
            }
        }

        private void AdicionarRegraAvaliada(RegraDeDescontoStruct regra, IItemPedido item, Filtros.FiltroAvaliado filtroAvaliado)
        {
            var regraAvaliada = new RegraAvaliada(regra, item, filtroAvaliado);
            _regrasAvaliadas.AdicionarRegra(regraAvaliada);
        }

        private void AdicionarRegraAtendida(RegraDeDescontoStruct regra, IItemPedido item, Dictionary<string, decimal> descontosDePoliticasExistente)
        {
            var desconto = regra.DescontoSugerido;
            // The key format matches the saved discounts, so a rule that already applied to this
            // item keeps its earlier discount instead of DescontoSugerido.
            var chaveComposta = $"{item.ID}_{item.ProdutoID}_{regra.RegraId}";

            if (descontosDePoliticasExistente.ContainsKey(chaveComposta))
                desconto = descontosDePoliticasExistente[chaveComposta];

            var regraItemPedido = CriarRegraItemPedidoStruct(desconto, item, regra);

            // Appends to the item's existing policy rules, so several satisfied rules on one item
            // accumulate.
            item.RegrasItemPedidoPolitica = item.RegrasItemPedidoPolitica.Concat(new[] { regraItemPedido });
        }

        private RegraItemPedidoStruct CriarRegraItemPedidoStruct(decimal desconto, IItemPedido item, RegraDeDescontoStruct regra)
        {
            return new RegraItemPedidoStruct
            {
                Desconto = desconto,
                EmpresaID = item.EmpresaID,
                Excluido = false,
                RegraID = regra.RegraId,
                ItemPedidoID = item.ID,
                PedidoID = item.PedidoID,
                Regra = regra
            };
        }

        /// <summary>
        /// Here PrecoFinal is recomputed for every item without first being reset to the table
        /// price.
        /// </summary>
        private void AtualizarPrecoFinalDosItensETotalDoPedido(IPedido pedido)
        {
            foreach (var item in pedido.Itens)
                item.PrecoFinal = ObterPrecoLiquidoDoItem.Executar(item);

            AtualizarFreteUnitarioDosItens(pedido);
            AtualizarTotalDoPedido(pedido);
        }
    }
}
