/*
 * Shows the completed agenda items in a RecyclerView and swaps to an empty-state view when there
 * are none. Make packs the listing parameters into Arguments, and OnViewCreated passes them to a
 * factory through the activity's ObterViewModel. The result is the view model that the adapter and
 * bindings read from. OnResume and OnPause drive LifecycleViewModel, whose Activated and
 * Deactivated streams make WhenActivated subscribe the empty-state binding only while the fragment
 * is resumed.
 */
#nullable enable
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using App.Droid.Utils.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Core.Agenda.UI;
using Core.Infraestrutura;
using ReactiveUI;
 
namespace App.Droid.Agenda
{
    public class ItensRealizadosAgendaFragment : Fragment, IViewFor<ListagemAgendaAndroidViewModel>, ICanActivate
    {
        public static ItensRealizadosAgendaFragment Make(ListagemAgendaParametros parametros)
        {
            // The parameters travel in Arguments, which OnViewCreated later hands to
            // ListagemAgenda.ViewModelFactory.
            var arguments = ListagemAgenda.PreservarParametros(parametros);
            return new ItensRealizadosAgendaFragment {Arguments = arguments};
        }
 
        public ListagemAgendaAndroidViewModel ViewModel { get; set; }
        private ViewSwitcher? ViewSwitcherRealizadosEstadoVazio { get; set; }
        public LifecycleViewModel LifecycleViewModel { get; } = new LifecycleViewModel();
        public IObservable<Unit> Activated => LifecycleViewModel.Activated;
        public IObservable<Unit> Deactivated => LifecycleViewModel.Deactivated;
        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ListagemAgendaAndroidViewModel) value;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_agenda_itens_realizados, container, false);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ViewModel = RequireActivity()
                .ObterViewModel(() => ListagemAgenda.ViewModelFactory(Arguments));

            // ViewModel must be assigned before this call, because the adapter is built from
            // ViewModel.ViewModelCore.
            InitRecyclerView();
            ViewSwitcherRealizadosEstadoVazio = RequireView().FindViewById<ViewSwitcher>(Resource.Id.viewSwitcherRealizadosEstadoVazio);
            this.WhenActivated(disposable => { BindProgramadosEstadoVazio().DisposeWith(disposable); });
        }

        private void InitRecyclerView()
        {
            var recyclerViewListaAgenda = RequireView().FindViewById<RecyclerView>(Resource.Id.recyclerViewListaAgenda);
            var adapter = new ListagemAgendaRealizadosAdapter(this, ViewModel.ViewModelCore);
            // Registered before SetAdapter, so single-item inserts scroll from the adapter's first
            // notification onward.
            adapter.RegisterAdapterDataObserver(new ScrollToPositionAdapterDataObserver(recyclerViewListaAgenda));
            recyclerViewListaAgenda.SetAdapter(adapter);
        }
 
        public override void OnResume()
        {
            base.OnResume();
            LifecycleViewModel.Activate();
        }
 
        public override void OnPause()
        {
            base.OnPause();
            LifecycleViewModel.Deactivate();
        }

        public override void OnDestroyView()
        {
            // Drops the reference to the destroyed view's switcher. The empty-state subscription
            // was already disposed on deactivation in OnPause, which runs before OnDestroyView.
            ViewSwitcherRealizadosEstadoVazio = null;
            base.OnDestroyView();
        }

        private IDisposable BindProgramadosEstadoVazio()
        {
            return ViewModel.ViewModelCore.WhenAnyValue(vm => vm.ItensRealizados)
                .Select(list => list.None())
                .Subscribe(ehVazio =>
                {
                    // An empty ItensRealizados selects child 1, and any other list selects child
                    // 0. The assignment is skipped when that child is already displayed.
                    var displayedChild = ehVazio ? 1 : 0;
                    if (displayedChild == ViewSwitcherRealizadosEstadoVazio.DisplayedChild) return;
                    ViewSwitcherRealizadosEstadoVazio.DisplayedChild = displayedChild;
                });
        }
    }
 
    public class ScrollToPositionAdapterDataObserver : RecyclerView.AdapterDataObserver
    {
        private readonly RecyclerView _recyclerView;

        public ScrollToPositionAdapterDataObserver(RecyclerView recyclerView)
        {
            _recyclerView = recyclerView;
        }

        public override void OnItemRangeInserted(int positionStart, int itemCount)
        {
            base.OnItemRangeInserted(positionStart, itemCount);
            // Only a single-item insert scrolls to the new row. A batch of several rows leaves the
            // scroll position alone.
            if (itemCount == 1)
            {
                _recyclerView.ScrollToPosition(positionStart);
            }
        }
    }
}
