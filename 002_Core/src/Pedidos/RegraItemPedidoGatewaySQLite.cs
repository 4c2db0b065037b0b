using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.Pedidos
{
    /// <summary>
    /// T must have a parameterless constructor because database.Get&lt;T&gt; creates the row
    /// instance itself.
    /// </summary>
    public class RegraItemPedidoGatewaySQLite<T> : IRegraItemPedidoGateway where T : ItemPedido, new()
    {
        /// <summary>
        /// Passes apenasPromocao as true, so highlighted or promotional policies take their maximum
        /// from the first escalation step.
        /// </summary>
        public IEnumerable<IRegraItemPedidoConsolidada> BuscarRegraItemPedidoConsolidadaPorItemPedidoID(int itemPedidoId)
        {
            var item = MobileBD.bd.database.Get<T>(itemPedidoId);
            return CriarRegraItemPedidoConsolidadas(item.RegrasItemPedidoPromocao);
        }

        /// <summary>
        /// Passes apenasPromocao as false, so every rule takes its maximum from
        /// EscalonamentoPolitica.DescontoMaximo regardless of the policy's flags.
        /// </summary>
        public IEnumerable<IRegraItemPedidoConsolidada> BuscarRegraItemPedidoConsolidadaPoliticaPorItemPedidoID(int itemPedidoId)
        {
            var item = MobileBD.bd.database.Get<T>(itemPedidoId);
            return CriarRegraItemPedidoConsolidadas(item.RegrasItemPedidoPolitica, false);
        }

        /// <summary>
        /// For each applied rule, loads its Regra and that rule's Politica by id, which means two
        /// lookups per rule. It then builds a consolidated entry with the applied and maximum
        /// discounts.
        /// </summary>
        private IEnumerable<IRegraItemPedidoConsolidada> CriarRegraItemPedidoConsolidadas(IEnumerable<IRegraItemPedido> regrasItemPedido, bool apenasPromocao = true)
        {
            List<RegraItemPedidoConsolidadaStruct> regrasItemPedidoConsolidadas = new List<RegraItemPedidoConsolidadaStruct>();

            foreach (var regraItemPedido in regrasItemPedido)
            {
                var regra = MobileBD.bd.GetItem<PoliticasComerciais.Regra>(regraItemPedido.RegraID);
                var politica = MobileBD.bd.GetItem<PoliticasComerciais.Politica>(regra.PoliticaID);

                if (apenasPromocao)
                {
                    // A rule whose policy is neither Destaque nor Promocao is still added below,
                    // using the policy escalation maximum. The flag only changes where
                    // DescontoMaximo comes from.
                    if (politica.Destaque || politica.Promocao)
                    {
                        // First() throws when the rule's Escalonamento is empty.
                        regrasItemPedidoConsolidadas.Add(
                            new RegraItemPedidoConsolidadaStruct()
                            {
                                NomeDaPolitica = politica.Nome,
                                Editavel = regra.Editavel,
                                RegraID = regra.ID,
                                DescontoAplicado = regraItemPedido.Desconto,
                                DescontoMaximo = regra.Escalonamento.First().Desconto,
                                MovimentaSaldoFlex = regra.MovimentaSaldoFlex
                            });
                        // Skips the generic Add below so the promotional rule is not added twice.
                        continue;
                    }
                }

                regrasItemPedidoConsolidadas.Add(
                    new RegraItemPedidoConsolidadaStruct()
                    {
                        NomeDaPolitica = politica.Nome,
                        Editavel = regra.Editavel,
                        RegraID = regra.ID,
                        DescontoAplicado = regraItemPedido.Desconto,
                        DescontoMaximo = regra.EscalonamentoPolitica.DescontoMaximo,
                        MovimentaSaldoFlex = regra.MovimentaSaldoFlex
                    });
            }

            return regrasItemPedidoConsolidadas;
        }
    }
}
