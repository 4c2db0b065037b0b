/*
 * Wraps the inflated layout of a completed agenda item as a ReactiveUI view made of a header, a
 * summary and a result section. Assigning ViewModel passes Sumario to the header and summary and
 * Resultado to the result view, then rebuilds two bindings. One binding starts asynchronous
 * navigation when the card is clicked. The other shows the divider above the result only when the
 * result is visible.
 */
using Android.Content;
using Android.Views;
using AndroidX.CardView.Widget;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Converters;
using Core.Agenda.UI;
using Core.Infraestrutura;
using ReactiveUI;
using ReactiveMarbles.ObservableEvents;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace App.Droid.Agenda
{
    public class ItemRealizadoAgendaView : IViewFor<ItemRealizadoAgendaViewModel>, IActivatableView
    {
        private IActivatableView _lifecycle;
        private ItemRealizadoAgendaViewModel _viewModel;
        /// <summary>
        /// Starts empty so the first rebuild can dispose it; each ViewModel assignment replaces it.
        /// </summary>
        private CompositeDisposable _dataBindings = new();

        public ItemRealizadoAgendaView(ViewGroup root)
        {
            Root = root;

            CardView = Root.FindViewById<CardView>(Resource.Id.itemRealizadoAgenda_cardView);
            RippleDrawableService.AtribuirRippleEffect(CardView);
            Header = ItemHeaderAgendaView.Make(this);
            Sumario = ItemSumarioAgendaView.Make(this);
            ResultadoDivisor = Root.FindViewById<View>(Resource.Id.itemRealizadoAgenda_resultadoDivisor);
            Resultado = ResultadoAtendimentoView.Make(Root);
        }

        public static int LayoutId => Resource.Layout.item_realizado_agenda;

        public ItemHeaderAgendaView Header { get; }
        public ItemSumarioAgendaView Sumario { get; }
        public View ResultadoDivisor { get; }
        public ResultadoAtendimentoView Resultado { get; }

        public IActivatableView Lifecycle
        {
            get => _lifecycle;
            set
            {
                _lifecycle = value;
                Header.Lifecycle = _lifecycle;
                Sumario.Lifecycle = _lifecycle;
                // The header and summary receive the new lifecycle, while the result view keeps
                // its own Lifecycle and only has it activated.
                Resultado.Lifecycle.Activate();
            }
        }

        public ViewGroup Root { get; }
        public CardView CardView { get; }

        public ItemRealizadoAgendaViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                Header.ViewModel = _viewModel.Sumario;
                Sumario.ViewModel = _viewModel.Sumario;
                // The value must not be null, since its Sumario and Resultado are read right away.
                Resultado.ViewModel = _viewModel.Resultado;
                AtualizarDataBinding();
            }
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ItemRealizadoAgendaViewModel)value;
        }

        private void AtualizarDataBinding()
        {
            // Disposing first stops the previous model's click handler and divider binding from
            // acting on this reused view.
            _dataBindings?.Dispose();
            _dataBindings = new()
            {
                BindNavegacao(),
                BindResultadoDivisor(),
            };
        }

        private IDisposable BindNavegacao()
        {
            return CardView.Events().Click
                .Subscribe(_ => TaskExceptions.TentarExecutar(ViewModel.NotificarNavegarParaDetalheAsync()));
        }

        private IDisposable BindResultadoDivisor()
        {
            // Ties the divider to the result's own visibility flag, so the divider and the result
            // section appear together.
            return this.OneWayBind(ViewModel,
                vm => vm.Resultado.Visivel,
                view => view.ResultadoDivisor.Visibility,
                ConversoresDeValor.BooleanoParaViewState);
        }

        public static ItemRealizadoAgendaView Inflate(Context context, ViewGroup root, bool attachToRoot)
        {
            return new ItemRealizadoAgendaView(LayoutInflater.FromContext(context).Inflate(LayoutId, root, attachToRoot) as ViewGroup);
        }
    }
}
