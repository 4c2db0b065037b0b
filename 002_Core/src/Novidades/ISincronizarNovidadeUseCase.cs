/*
 * Syncs news asynchronously and returns a boolean result.
 */
using System.Threading.Tasks;

namespace Core.Novidades
{
    public interface ISincronizarNovidadeUseCase
    {
        Task<bool> ExecutarAsync();
    }
}
