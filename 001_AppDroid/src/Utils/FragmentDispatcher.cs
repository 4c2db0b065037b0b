/*
 * Replaces the fragment in one container view, but only while the lifecycle owner is resumed;
 * requests made at other times are held and committed on the next resume. At most one request is
 * held, so only the latest fragment requested while not resumed is displayed. Resume runs as an
 * ON_RESUME lifecycle callback once this object observes the owner's lifecycle.
 */
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Java.Interop;
using System.Collections.Generic;
using System.Linq;
using static AndroidX.Lifecycle.Lifecycle;

namespace App.Droid.Utils
{
    public class FragmentDispatcher : Java.Lang.Object, ILifecycleObserver
    {
        private readonly FragmentManager _fragmentManager;
        private readonly ILifecycleOwner _lifecycleOwner;
        private readonly int _viewId;
        private List<Fragment> _fragmentosPendentes = new List<Fragment>();

        public FragmentDispatcher(ILifecycleOwner lifecycleOwner, FragmentManager fragmentManager, int viewId)
        {
            _lifecycleOwner = lifecycleOwner;
            _fragmentManager = fragmentManager;
            _viewId = viewId;
        }

        [Export]
        [Event.OnResume]
        private void Resume()
        {
            if (_fragmentosPendentes.Any())
            {
                // Takes the newest request and empties the list before committing, so a later
                // resume does not show it again.
                var fragmento = _fragmentosPendentes.Last();
                _fragmentosPendentes.Clear();
                ExibirFragmento(fragmento);
            }
        }

        public void ExibirFragmentoSeTelaResumida(Fragment fragmento)
        {
            if (_lifecycleOwner.Lifecycle.CurrentState.IsAtLeast(State.Resumed))
                ExibirFragmento(fragmento);
            else
            {
                // Clearing first keeps only this fragment pending; any older pending one is
                // dropped.
                _fragmentosPendentes.Clear();
                _fragmentosPendentes.Add(fragmento);
            }
        }

        private void ExibirFragmento(Fragment fragmento)
        {
            var fragmentTransaction = _fragmentManager.BeginTransaction();

            // Replace removes whatever fragment the container holds and adds this one in its
            // place.
            fragmentTransaction.Replace(_viewId, fragmento);
            fragmentTransaction.Commit();
        }
    }
}
