/*
 * Stores the OR of two child results. After each child updates its suggestibility, the parent is
 * suggestible only when it is itself unsatisfied and at least one child is suggestible.
 */
using Core.Pedidos;
using Core.Pedidos.Modelo.ItemPedido;

namespace Core.PoliticasComerciais.Filtros
{
    public class OuFiltroAvaliado : FiltroAvaliado
    {
        private readonly FiltroAvaliado _esquerda;
        private readonly FiltroAvaliado _direita;

        public OuFiltroAvaliado(Filtro filtro, bool satisfeito, FiltroAvaliado esquerda, FiltroAvaliado direita) :
            base(filtro, satisfeito)
        {
            _esquerda = esquerda;
            _direita = direita;
        }

        public FiltroAvaliado Esquerda => _esquerda;
        public FiltroAvaliado Direita => _direita;

        public override void DefinirSugestao(IItemPedido item)
        {
            _esquerda.DefinirSugestao(item);
            _direita.DefinirSugestao(item);
            // Example: an unsatisfied OR whose left side is suggestible and right side is not
            // gives true. Once either side matches, Satisfeito is true and this is false.
            Sugerivel = !Satisfeito && (_esquerda.Sugerivel || _direita.Sugerivel);
        }

        public override void DefinirSugestao(ModeloItemPedido item)
        {
            _esquerda.DefinirSugestao(item);
            _direita.DefinirSugestao(item);
            Sugerivel = !Satisfeito && (_esquerda.Sugerivel || _direita.Sugerivel);
        }
    }
}
