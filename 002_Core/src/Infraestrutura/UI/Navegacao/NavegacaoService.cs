/*
 * Forwards navigation parameters to a delegate. The parameterless constructor uses a delegate that
 * does nothing and completes at once. NavegarAsync is virtual, so a subclass can replace the
 * delegate call.
 */
using System;
using System.Threading.Tasks;

namespace Core.Infraestrutura.UI.Navegacao
{
    public class NavegacaoService<TParams>
    {
        private Func<TParams, Task> _navegarAsync;

        public NavegacaoService() : this(_ => Task.CompletedTask) {}

        public NavegacaoService(Func<TParams, Task> navegarAsync)
        {
            _navegarAsync = navegarAsync;
        }

        public virtual async Task NavegarAsync(TParams parametros)
        {
            await _navegarAsync(parametros);
        }
    }
}
