/*
 * Wraps the inflated listagem_agenda layout. The constructor looks up the lists, tabs and
 * switchers and shows the loading skeleton straight away. Lifecycle must be assigned before
 * ViewModel, because the ViewModel setter subscribes through Lifecycle.WhenActivated; both setters
 * also pass their value on to EventosAtrasadosView. While active, the bindings hide the skeleton
 * once the view model is initialised and flip the programados empty-state switcher. The
 * SelecionarAba methods select a tab and show the matching ViewSwitcher child with a fade or slide
 * animation.
 */
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils.UI;
using Google.Android.Material.Tabs;
using ReactiveUI;
using Core.Agenda.UI;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Core.Infraestrutura;
using System.Threading.Tasks;

namespace App.Droid.Agenda
{
    public class ListagemAgendaView
    {
        private IDisposable _dataBindings;
        private IActivatableView _lifecycle;
        private ListagemAgendaViewModel _viewModel;

        public ListagemAgendaView(ViewGroup root)
        {
            Root = root;
            Skeleton = SkeletonListagemView.Make(root);
            Skeleton.Apresentar();
            RecyclerViewProgramados = Root.FindViewById<RecyclerView>(Resource.Id.listview_agenda_programados);
            RecyclerViewRealizados = Root.FindViewById<RecyclerView>(Resource.Id.listview_agenda_realizados);
            TabLayout = Root.FindViewById<TabLayout>(Resource.Id.tablayout_agenda_listagens);
            ViewSwitcher = Root.FindViewById<ViewSwitcher>(Resource.Id.viewswitcher_tabs);
            ViewSwitcherProgramadosEstadoVazio = Root.FindViewById<ViewSwitcher>(Resource.Id.viewswitcher_programados_estado_vazio);
            // Uses the switcher's layout in-animation duration, or 0 when none is set. It is read
            // once here, so animations assigned later by the SelecionarAba methods do not change
            // it.
            EventosAtrasadosView = new EventosAtrasadosButtonView(Root)
            {
                DuracaoDaAnimacaoDeTrocaDeAba = TimeSpan.FromMilliseconds(ViewSwitcher.InAnimation?.Duration ?? 0)
            };
        }

        public static int LayoutId { get; } = Resource.Layout.listagem_agenda;
        public IActivatableView Lifecycle
        {
            get => _lifecycle;
            set
            {
                _lifecycle = value;
                EventosAtrasadosView.Lifecycle = Lifecycle;
            }
        }
        public EventosAtrasadosButtonView EventosAtrasadosView { get; }
        public RecyclerView RecyclerViewProgramados { get; }
        public RecyclerView RecyclerViewRealizados { get; }
        public ViewGroup Root { get; }
        public SkeletonListagemView Skeleton { get; }
        public TabLayout TabLayout { get; }
        /// <summary>
        /// Tab order is fixed: index 0 is programados and 1 is realizados.
        /// </summary>
        public TabLayout.Tab TabProgramados => TabLayout.GetTabAt(0);
        public TabLayout.Tab TabRealizados => TabLayout.GetTabAt(1);
        public ViewSwitcher ViewSwitcher { get; }
        public ViewSwitcher ViewSwitcherProgramadosEstadoVazio { get; }
        public ListagemAgendaViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                EventosAtrasadosView.ViewModel = ViewModel.BotaoDeEventosAtrasados;
                AtualizarDataBinding();
            }
        }

        public void SelecionarAbaProgramados()
        {
            TabProgramados.Select();
            ViewSwitcher.InAnimation = AnimationUtils.LoadAnimation(Root.Context, Resource.Animation.sheet_fade_in);
            ViewSwitcher.OutAnimation = AnimationUtils.LoadAnimation(Root.Context, Resource.Animation.sheet_fade_out);
            // DisplayedChild uses the tab position, so the ViewSwitcher children must be in the
            // same order as the tabs.
            ViewSwitcher.DisplayedChild = TabProgramados.Position;
        }

        public void SelecionarAbaRealizados()
        {
            TabRealizados.Select();
            ViewSwitcher.InAnimation = AnimationUtils.LoadAnimation(Root.Context, Resource.Animation.sheet_slide_from_right_in);
            ViewSwitcher.OutAnimation = AnimationUtils.LoadAnimation(Root.Context, Resource.Animation.sheet_slide_to_left_out);
            ViewSwitcher.DisplayedChild = TabRealizados.Position;
        }

        private void AtualizarDataBinding()
        {
            // Reassigning ViewModel disposes the previous activation hook so subscriptions to the
            // old view model do not linger.
            _dataBindings?.Dispose();
            _dataBindings = Lifecycle.WhenActivated(disposable =>
            {
                BindSkeleton()
                    .DisposeWith(disposable);

                BindProgramadosEstadoVazio()
                    .DisposeWith(disposable);
            });
        }

        private IDisposable BindSkeleton()
        {
            // Where lets only true through and TakeUntil completes after that first true, so the
            // skeleton is dismissed once. A 100 ms delay comes before the animated dismissal,
            // whose task is run through TentarExecutar.
            return ViewModel
                .WhenAnyValue(vm => vm.Inicializado)
                .Where(valor => valor)
                .TakeUntil(valor => valor)
                .Subscribe(async (_) => 
                {
                    await Task.Delay(100);

                    TaskExceptions.TentarExecutar(Skeleton.DispensarComAnimacaoAsync());
                });
        }

        private IDisposable BindProgramadosEstadoVazio()
        {
            return ViewModel
                .WhenAnyValue(vm => vm.ItensProgramados)
                .Select((list) => list.None())
                .Subscribe((ehVazio) =>
                {
                    // Example: an empty ItensProgramados gives child 1, the empty state, and any
                    // item gives child 0; the switcher is left untouched when it already shows
                    // that child.
                    var newState = ehVazio ? 1 : 0;
                    if (newState == ViewSwitcherProgramadosEstadoVazio.DisplayedChild)
                        return;

                    ViewSwitcherProgramadosEstadoVazio.DisplayedChild = newState;
                });
        }

        public static ListagemAgendaView Inflate(
            LayoutInflater layoutInflater,
            ViewGroup root,
            bool attachToRoot)
        {
            // The inflated view must be a ViewGroup. With attachToRoot true, Android's Inflate
            // returns the given root, so Root would be that parent.
            return new ListagemAgendaView((ViewGroup)layoutInflater.Inflate(LayoutId, root, attachToRoot));
        }
    }
}
