/*
 * Binds the date header TextView of an agenda list item to an ItemSumarioAgendaViewModel. It shows
 * Horario formatted by ConverterDataParaDataPorExtenso, and the header is visible according to
 * EhHeader. The two Make overloads take the TextView from either a scheduled or a completed item
 * view. Each ViewModel assignment replaces the bindings immediately, with no activation step.
 */
using System;
using Android.Views;
using Android.Widget;
using App.Droid.Utils.UI.Converters;
using Core.Agenda.UI;
using ReactiveUI;
using ReactiveMarbles.ObservableEvents;

namespace App.Droid.Agenda
{
    public class ItemHeaderAgendaView : IViewFor<ItemSumarioAgendaViewModel>
    {
        public static int LayoutId => Resource.Layout.item_list_agenda_header;

        private readonly TextView _textViewData;
        private ItemSumarioAgendaViewModel? _viewModel;
        /// <summary>
        /// Starts as an empty composite, so the first Dispose in AtualizarDataBinding has a valid
        /// instance to release.
        /// </summary>
        private System.Reactive.Disposables.CompositeDisposable _dataBindings =
            new System.Reactive.Disposables.CompositeDisposable();

        public ItemHeaderAgendaView(TextView textViewData)
        {
            _textViewData = textViewData;
        }

        public IActivatableView? Lifecycle { get; set; }

        public ItemSumarioAgendaViewModel? ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                AtualizarDataBinding();
            }
        }

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ItemSumarioAgendaViewModel?)value;
        }

        /// <summary>
        /// Rebuilds on every assignment. When this view is given another item, it stops following
        /// the previous view model's date and header flag. The view model is expected to be
        /// non-null.
        /// </summary>
        private void AtualizarDataBinding()
        {
            _dataBindings?.Dispose();
            _dataBindings = new System.Reactive.Disposables.CompositeDisposable()
            {
                BindData(),
                BindVisibilidadeDaData(),
            };
        }

        private IDisposable BindData()
        {
            // The converter turns Horario into the spelled-out date text placed in the TextView.
            return this.OneWayBind(
                ViewModel!,
                model => model.Horario,
                view => view._textViewData.Text,
                ItemSumarioAgendaViewModel.ConverterDataParaDataPorExtenso);
        }

        /// <summary>
        /// EhHeader is converted to a ViewState, so only items flagged as headers show the date.
        /// </summary>
        private IDisposable BindVisibilidadeDaData()
        {
            return this.OneWayBind(ViewModel!,
                vm => vm.EhHeader,
                view => view._textViewData.Visibility,
                ConversoresDeValor.BooleanoParaViewState);
        }

        /// <summary>
        /// Both overloads look up the same list_header_date id inside the item's root, so each item
        /// layout must contain it.
        /// </summary>
        public static ItemHeaderAgendaView Make(ItemProgramadoAgendaView itemProgramadoView)
        {
            return new ItemHeaderAgendaView(itemProgramadoView.Root.FindViewById<TextView>(Resource.Id.list_header_date)!);
        }

        public static ItemHeaderAgendaView Make(ItemRealizadoAgendaView itemRealizadoView)
        {
            return new ItemHeaderAgendaView(itemRealizadoView.Root.FindViewById<TextView>(Resource.Id.list_header_date)!);
        }
    }
}
