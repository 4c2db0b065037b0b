/*
 * Combines two filters with logical AND. It evaluates both sides against an order item and returns
 * a composite result that keeps each side's own result.
 */
using Core.Pedidos;

namespace Core.PoliticasComerciais.Filtros
{
    public class EFiltro : Filtro
    {
        public Filtro Esquerda { get; }
        public Filtro Direita { get; }

        public EFiltro(Filtro esquerda, Filtro direita)
        {
            Esquerda = esquerda;
            Direita = direita;
        }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // Both sides are evaluated even when the left fails, because the composite keeps both
            // child results for the later suggestion step.
            var filtroAvaliadoEsquerda = Esquerda.Avaliar(item);
            var filtroAvaliadoDireita = Direita.Avaliar(item);
            return new EFiltroAvaliado(this, filtroAvaliadoEsquerda.Satisfeito && filtroAvaliadoDireita.Satisfeito,
                filtroAvaliadoEsquerda, filtroAvaliadoDireita);
        }
    }
}
