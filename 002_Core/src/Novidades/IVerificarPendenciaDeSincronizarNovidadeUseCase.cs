/*
 * Reports, synchronously, whether a news sync is pending.
 */
namespace Core.Novidades
{
    public interface IVerificarPendenciaDeSincronizarNovidadeUseCase
    {
        bool Executar();
    }
}
