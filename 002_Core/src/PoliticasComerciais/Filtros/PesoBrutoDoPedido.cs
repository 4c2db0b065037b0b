/*
 * Tests whether the summed gross weight of all items in an order lies within optional bounds.
 * Avaliar returns both the verdict and the weight, so PesoBrutoDoPedidoAvaliado can decide whether
 * the result is suggestible. EhSatisfeitoPor recomputes the weight without going through
 * Cached.Get.
 */
using System.Collections.Generic;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.PoliticasComerciais.Filtros
{
    public class PesoBrutoDoPedido : Filtro
    {
        public PesoBrutoDoPedido(decimal? minimo = null, decimal? maximo = null)
        {
            Minimo = minimo;
            Maximo = maximo;
        }

        public decimal? Minimo { get; }
        public decimal? Maximo { get; }

        public override string ToString() => $"PesoBrutoDoPedido(minimo={Minimo}, maximo={Maximo})";

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // The key passed to Cached.Get is built from the order ID and both bounds, not from
            // this instance.
            var (satisfeito, pesoBrutoDoPedido) = Cached.Get($"{nameof(PesoBrutoDoPedido)}.Avaliar",
                new List<object> {item.PedidoID, Minimo, Maximo}, () =>
                    CalculaEValidaSePercentualCumpreRegrasDoFiltro(item), nameof(CalculadoraDeDesconto));
            return new PesoBrutoDoPedidoAvaliado(this, satisfeito, Minimo, Maximo, pesoBrutoDoPedido);
        }

        protected override bool EhSatisfeitoPor(IItemPedido item) => CalculaEValidaSePercentualCumpreRegrasDoFiltro(item).Satisfeito;

        private (bool Satisfeito, decimal pesoBrutoDoPedido) CalculaEValidaSePercentualCumpreRegrasDoFiltro(IItemPedido item)
        {
            var pesoBrutoDoPedido = item.Pedido.Itens.SomarPesoBrutoDosItens();
            return (SomaDosPesosSatisfazOFiltro(pesoBrutoDoPedido), pesoBrutoDoPedido);
        }

        private bool SomaDosPesosSatisfazOFiltro(decimal pesoBrutoDoPedido)
        {
            var minimoSatisfeito = true;
            var maximoSatisfeito = true;

            // Each bound is checked only when set. With minimo 100 and maximo 500, a weight of 80
            // fails and 300 passes; with neither set, every weight passes.
            if (Minimo.HasValue)
                minimoSatisfeito = pesoBrutoDoPedido >= Minimo;
            if (Maximo.HasValue)
                maximoSatisfeito = pesoBrutoDoPedido <= Maximo;

            return minimoSatisfeito && maximoSatisfeito;
        }
    }
}
