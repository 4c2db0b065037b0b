/*
 * Validates a grid edit view model against requested validation kinds, returning a flag with an
 * error message. Only ValidarMultiplo has an implementation, which checks the formatted quantity
 * against the aggregator product's multiple.
 */
using Core.Infraestrutura.Validacao;
using Core.Pedidos.ViewModels;

namespace Core.Pedidos.Modelo.UseCases
{
    public static class ValidarModeloPedidoGradeUseCase
    {
        /// <summary>
        /// Each case returns immediately, so the result comes from the first requested validation
        /// alone; an unknown kind gives (false, "Validacão não implementada").
        /// </summary>
        public static (bool EstaValidado, string Erro) Executar(EdicaoGradeViewModel edicaoGradeViewModel, params Validacoes[] validacoes)
        {
            foreach (var validacao in validacoes)
            {
                switch (validacao)
                {
                    case Validacoes.ValidarMultiplo:
                        return ValidarMultiplo(edicaoGradeViewModel);    
                    default:
                        return (false, "Validacão não implementada");
                }
            }
            
            // Reached only when the validations array is empty.
            return (false, "Nenhuma validação foi solicitada");
        }

        private static (bool EstaValidado, string Erro) ValidarMultiplo(EdicaoGradeViewModel edicaoGradeViewModel)
        {
            // A product without a multiple passes with an empty error.
            if (!edicaoGradeViewModel.ProdutoAgregador.Multiplo.HasValue)
                return (true, string.Empty);
            
            var validacaoMultiplo = new ValidacaoMultiplo(edicaoGradeViewModel.ProdutoAgregador.Multiplo ?? 0);
            
            var erro = validacaoMultiplo.Validar(edicaoGradeViewModel.QuantidadeFormatada);
            
            // A null result or a blank error message counts as valid; any other message is
            // returned with false.
            if (!string.IsNullOrWhiteSpace(erro?.Erro))
                return (false, erro.Erro);
            
            return (true, string.Empty);
        }
    }
}
