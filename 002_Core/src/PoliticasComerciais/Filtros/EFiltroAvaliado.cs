/*
 * Stores the AND of two child results and works out whether the combined condition can be
 * suggested. DefinirSugestao first lets each child settle its own suggestibility. The parent then
 * marks itself suggestible if one side is unsatisfied but suggestible while the other side is
 * already satisfied or also suggestible.
 */
using Core.Pedidos;
using Core.Pedidos.Modelo.ItemPedido;

namespace Core.PoliticasComerciais.Filtros
{
    public class EFiltroAvaliado : FiltroAvaliado
    {
        private readonly FiltroAvaliado _esquerda;
        private readonly FiltroAvaliado _direita;

        public EFiltroAvaliado(Filtro filtro, bool satisfeito, FiltroAvaliado esquerda, FiltroAvaliado direita) : base(
            filtro, satisfeito)
        {
            _esquerda = esquerda;
            _direita = direita;
        }

        public FiltroAvaliado Esquerda => _esquerda;
        public FiltroAvaliado Direita => _direita;

        public override void DefinirSugestao(IItemPedido item)
        {
            // Children must update first, because the checks below read their Sugerivel values.
            _esquerda.DefinirSugestao(item);
            _direita.DefinirSugestao(item);
            Sugerivel = SugerirFiltroDaEsquerda(_esquerda, _direita) || SugerirFiltroDaDireita(_esquerda, _direita);
        }

        private static bool SugerirFiltroDaEsquerda(FiltroAvaliado esquerda, FiltroAvaliado direita) => SugerirFiltro(esquerda, direita);

        private static bool SugerirFiltroDaDireita(FiltroAvaliado esquerda, FiltroAvaliado direita) => SugerirFiltro(direita, esquerda);

        /// <summary>
        /// Example: a left side that is unsatisfied and suggestible, with a satisfied right side,
        /// gives true. A left side that is unsatisfied and not suggestible gives false whatever the
        /// right side is.
        /// </summary>
        private static bool SugerirFiltro(FiltroAvaliado filtro, FiltroAvaliado filtroDoOutroLado) => 
            !filtro.Satisfeito && filtro.Sugerivel && (filtroDoOutroLado.Satisfeito || filtroDoOutroLado.Sugerivel);

        /// <summary>
        /// Same rule as the IItemPedido overload, applied to a ModeloItemPedido.
        /// </summary>
        public override void DefinirSugestao(ModeloItemPedido item)
        {
            _esquerda.DefinirSugestao(item);
            _direita.DefinirSugestao(item);
            Sugerivel = SugerirFiltroDaEsquerda(_esquerda, _direita) || SugerirFiltroDaDireita(_esquerda, _direita);
        }
    }
}
