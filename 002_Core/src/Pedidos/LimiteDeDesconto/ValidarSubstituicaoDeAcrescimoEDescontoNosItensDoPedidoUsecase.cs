/*
 * Checks a total surcharge or discount percentage for an order's items against the colaborador's
 * limits for a representada, and reports the exceeded side to the presenter. Executar reads the
 * permission flag and both limits. It then lets ValidarLimiteDeAcrescimoEDescontoUsecase decide
 * which limit, if any, was exceeded, and calls the matching presenter method with that limit. When
 * no configuration exists for the pair, the exception is swallowed and nothing is reported.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    using Core.Colaboradores;

    public class ValidarSubstituicaoDeAcrescimoEDescontoNosItensDoPedidoUsecase
    {
        private readonly IRepresentadaColaboradorGateway _representadaColaboradorGateway;
        private readonly ValidarLimiteDeAcrescimoEDescontoUsecase _validarLimiteDeAcresimoDescontoUsecase;
        private readonly PermiteVisualizarLimiteDeDescontoUsecase _permiteVisualizarLimiteDeDescontoUsecase;
        private readonly ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter _presenter;

        public ValidarSubstituicaoDeAcrescimoEDescontoNosItensDoPedidoUsecase(
            IRepresentadaColaboradorGateway representadaColaboradorGateway,
            ValidarLimiteDeAcrescimoEDescontoUsecase validarLimiteDeAcresimoDescontoUsecase,
            PermiteVisualizarLimiteDeDescontoUsecase permiteVisualizarLimiteDeDescontoUsecase,
            ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter presenter)
        {
            _representadaColaboradorGateway = representadaColaboradorGateway;
            _validarLimiteDeAcresimoDescontoUsecase = validarLimiteDeAcresimoDescontoUsecase;
             _permiteVisualizarLimiteDeDescontoUsecase = permiteVisualizarLimiteDeDescontoUsecase;
            _presenter = presenter;
        }
        
        public void Executar(int colaboradorID, int representadaID, decimal percentualDeDescontoOuAcrescimoTotal)
        {
            try
            {
                // The viewing permission is passed on as the right to unlock a blocked limit; how
                // it is applied is up to the validating usecase.
                var permiteDesbloqueioDeLimiteBloqueado = _permiteVisualizarLimiteDeDescontoUsecase.Executar();
                var limites = _representadaColaboradorGateway.ObterLimiteDeAcrescimoEDesconto(representadaID, colaboradorID);
                var resultado =  _validarLimiteDeAcresimoDescontoUsecase.Executar(permiteDesbloqueioDeLimiteBloqueado, limites, percentualDeDescontoOuAcrescimoTotal);

                // Extrapolou names the exceeded side. Only Acrescimo and Desconto lead to a
                // message; any other value passes silently.
                if (resultado.Extrapolou == LimiteDeDescontoEnum.Acrescimo)
                    _presenter.ApresentarErroLimiteAcrescimo(resultado.Limite);

                if (resultado.Extrapolou == LimiteDeDescontoEnum.Desconto)
                    _presenter.ApresentarErroLimiteDesconto(resultado.Limite);
            }
            catch (ConfiguracaoDeColaboradorPorRepresentadaInexistenteException) { }
        }
    }
}
