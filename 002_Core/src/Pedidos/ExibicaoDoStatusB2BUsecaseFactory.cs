/*
 * Builds an ExibicaoDoStatusB2BUsecase around the given presenter, with no other setup.
 */
namespace Core.Pedidos
{
    public class ExibicaoDoStatusB2BUsecaseFactory
    {
        public static ExibicaoDoStatusB2BUsecase Make(IExibicaoDoStatusB2BPresenter presenter)
        {
            return new ExibicaoDoStatusB2BUsecase(presenter);
        }
    }
}
