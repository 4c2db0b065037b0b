/*
 * Creates the limit validator, which holds no state, through a single static Make call.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarLimiteDeAcrescimoEDescontoUsecaseFactory
    {
        public static ValidarLimiteDeAcrescimoEDescontoUsecase Make(int contaID)
        {
            return new ValidarLimiteDeAcrescimoEDescontoUsecase();
        }
    }
}
