/*
 * A navigation service that holds navigation requests until its activity reports that it is
 * active. NavegarAsync waits on a completion source, which NotificarActivityAtiva completes after
 * storing the navigate callback. NotificarActivityInativa swaps in a fresh source, so later
 * requests wait again. Dispose cancels the current wait and drops the callback.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI.Navegacao;

namespace App.Droid.Utils.UI.Navegacao
{
    public sealed class NavegacaoParaActivityService<TParams> : NavegacaoService<TParams>, IDisposable
    {
        TaskCompletionSource<Unit> _aguardarActivityFicarAtiva = new TaskCompletionSource<Unit>();

        /// <summary>
        /// A no-op until an activity supplies a callback, and a no-op again after it goes inactive
        /// or the service is disposed.
        /// </summary>
        Action<TParams> _navegar = _ => { };

        public override async Task NavegarAsync(TParams parametros)
        {
            await _aguardarActivityFicarAtiva.Task.IgnorarCancelationToken();

            _navegar(parametros);
        }

        public void Dispose()
        {
            _aguardarActivityFicarAtiva.TrySetCanceled();
            _navegar = _ => { };
        }

        public void NotificarActivityAtiva(Action<TParams> navegar)
        {
            _navegar = navegar;
            // TrySetResult accepts an already-completed source without error, so a repeated call
            // only replaces the callback.
            _aguardarActivityFicarAtiva.TrySetResult(Unit.Default);
        }

        public void NotificarActivityInativa()
        {
            _aguardarActivityFicarAtiva = new TaskCompletionSource<Unit>();
            _navegar = _ => { };
        }
    }
}
