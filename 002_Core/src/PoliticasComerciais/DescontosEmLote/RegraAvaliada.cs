using Core.Pedidos;
using Core.PoliticasComerciais.Filtros;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    /// <summary>
    /// Classe utilizada para fazer a avaliação das regras para cada item do pedido.
    /// </summary>
    public class RegraAvaliada
    {
        /// <summary>
        /// Rule, item and filter result are set once through the constructor; the filter result
        /// still changes when a suggestion is set on it.
        /// </summary>
        public RegraDeDescontoStruct Regra { get; }
        public IItemPedido ItemPedido { get; }
        public FiltroAvaliado FiltroAvaliado { get; }
        public RegraAvaliada(RegraDeDescontoStruct regra, IItemPedido itemPedido, FiltroAvaliado filtroAvaliado)
        {
            Regra = regra;
            ItemPedido = itemPedido;
            FiltroAvaliado = filtroAvaliado;
        }
    }
}
