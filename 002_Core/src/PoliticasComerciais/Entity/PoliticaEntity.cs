/*
 * Static helpers for commercial policies. They gather the product IDs named by the filters of one
 * rule or of all of a policy's rules, and build per-rule summaries that pair each rule with its
 * policy name and any discount applied on the order item. They also lift a zero item quantity to
 * one before a policy is calculated.
 */
using System.Collections.Generic;
using System.Linq;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Pedidos;

namespace Core.PoliticasComerciais.Entity
{
    public class PoliticaEntity
    {
        public static readonly decimal QuantidadeMinimaParaCalculoDePolitica = 1;

        /// <summary>
        /// The union over all rules means a product named in several filters or rules appears once.
        /// </summary>
        public static IEnumerable<int> ObterProdutosIDsDoFiltro(IPolitica politica)
        {
            var produtosIdsDoFiltro = new HashSet<int>();
            foreach (var regra in politica.Regras)
                produtosIdsDoFiltro.UnionWith(ObterProdutosIDsDaRegra(regra));

            return produtosIdsDoFiltro;
        }

        public static IEnumerable<int> ObterProdutosIDsDaRegra(IRegra regra)
        {
            var produtosIdsDoFiltro = new HashSet<int>();
            foreach (var filtro in regra.Filtro)
                produtosIdsDoFiltro.UnionWith(filtro.Produtos);

            return produtosIdsDoFiltro;
        }

        /// <summary>
        /// First throws when a rule's PoliticaID has no matching policy or its Escalonamento is
        /// empty. Without an applied rule, DescontoAplicado falls back to the first tier's
        /// discount, so it equals DescontoMaximo.
        /// </summary>
        public static IEnumerable<RegraItemPedidoConsolidadaStruct> ObterRegrasConsolidadas(IEnumerable<IRegraItemPedido> regrasItemPedido, IEnumerable<IRegra> regras, IEnumerable<IPolitica> politicas)
        {
            var list = new List<RegraItemPedidoConsolidadaStruct>();

            foreach (var regra in regras)
            {
                var politica = politicas.First(p => p.ID == regra.PoliticaID);
                var regraItemPedido = regrasItemPedido.FirstOrDefault(r => r.RegraID == regra.ID);

                list.Add(new RegraItemPedidoConsolidadaStruct
                {
                    NomeDaPolitica = politica.Nome,
                    Editavel = regra.Editavel,
                    RegraID = regra.ID,
                    DescontoAplicado = regraItemPedido?.Desconto ?? regra.Escalonamento.First().Desconto,
                    DescontoMaximo = regra.Escalonamento.First().Desconto,
                    MovimentaSaldoFlex = regra.MovimentaSaldoFlex
                });
            }

            return list;
        }

        /// <summary>
        /// Mutates and returns the same item. Only 0 becomes 1; any other value, including a
        /// negative one, is kept.
        /// </summary>
        public static IItemPedido PrepararQuantidadeMinimaParaAplicarPolitica(IItemPedido itemPedido)
        {
            // Sempre calcula com no mínimo 1 produto
            itemPedido.Quantidade = itemPedido.Quantidade == 0 ? 1 : itemPedido.Quantidade;

            return itemPedido;
        }
    }
}
