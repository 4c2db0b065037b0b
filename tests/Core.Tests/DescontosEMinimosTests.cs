using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Xunit;

namespace Core.Tests
{
    public class DescontosEMinimosTests
    {
        // The payment condition's minimum binds the total in products (without IPI/ST) only on plans with the feature
        // ("O" has it, "B" not); a condition with no minimum takes any total.
        [Theory]
        [InlineData("O", 299.99, 300.0, false)]
        [InlineData("O", 300.00, 300.0, true)]
        [InlineData("O", 10.00, null, true)]
        [InlineData("B", 10.00, 300.0, true)]
        public void ValorMinimoDaCondicao_ValeSoNosPlanosComORecurso(string plano, double total, double? minimo, bool aceito)
        {
            var usecase = new VerificarValorMinimoCondicaoDePagamentoUsecase(plano);
            Assert.Equal(aceito, usecase.Executar((decimal)total, (decimal?)minimo));
        }
    }
}
