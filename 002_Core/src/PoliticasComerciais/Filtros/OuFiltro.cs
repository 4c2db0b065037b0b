/*
 * Combines two filters with logical OR and keeps both child results in the composite.
 */
using Core.Pedidos;

namespace Core.PoliticasComerciais.Filtros
{
    public class OuFiltro : Filtro
    {
        public Filtro Esquerda { get; }
        public Filtro Direita { get; }

        public OuFiltro(Filtro esquerda, Filtro direita)
        {
            Esquerda = esquerda;
            Direita = direita;
        }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // Does not short-circuit: the right side is evaluated even when the left already
            // matches, so both child results exist for the suggestion step.
            var filtroAvaliadoEsquerda = Esquerda.Avaliar(item);
            var filtroAvaliadoDireita = Direita.Avaliar(item);
            return new OuFiltroAvaliado(this, filtroAvaliadoEsquerda.Satisfeito || filtroAvaliadoDireita.Satisfeito,
                filtroAvaliadoEsquerda, filtroAvaliadoDireita);
        }
    }
}
