/*
 * Base for all order-item filters. Avaliar wraps EhSatisfeitoPor in a plain result, and the & and
 * | operators compose filters into AND and OR trees.
 */
using Core.Pedidos;

namespace Core.PoliticasComerciais.Filtros
{
    public abstract class Filtro
    {
        /// <summary>
        /// Defaults to false, so any subclass that does not override it, such as FiltroFalso, never
        /// matches.
        /// </summary>
        protected virtual bool EhSatisfeitoPor(IItemPedido item) => false;

        public virtual FiltroAvaliado Avaliar(IItemPedido item) => new FiltroAvaliado(this, EhSatisfeitoPor(item));

        public static Filtro operator &(Filtro esquerda, Filtro direita) => new EFiltro(esquerda, direita);

        public static Filtro operator |(Filtro esquerda, Filtro direita) => new OuFiltro(esquerda, direita);
    }
}
