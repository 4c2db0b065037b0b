/*
 * Gateway contract that reports asynchronously whether the account is blocked.
 */
using System.Threading.Tasks;

namespace Core.Administrativo.BloqueioDaConta
{
    public interface IVerificaBloqueioGateway
    {
        Task<bool> IsBloqueado();
    }
}
