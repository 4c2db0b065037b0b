/*
 * Binds the summary block shared by agenda item views to an ItemSumarioAgendaViewModel. The
 * constructor looks up child widgets inside a ViewGroup it is given rather than inflating one.
 * Each assignment of ViewModel tears down the previous subscriptions and builds a fresh set. Every
 * Bind method returns one IDisposable that goes into that set, so a single Dispose stops all
 * updates from the old view model. The two Make overloads find the viewItemSumario group inside a
 * scheduled or completed item's root, so both item kinds reuse this binder.
 */
#nullable enable
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using App.Droid.Utils.UI.Converters;
using Core.Agenda;
using Core.Agenda.UI;
using ReactiveUI;
 
namespace App.Droid.Agenda
{
    public class ItemSumarioAgendaView : IViewFor<ItemSumarioAgendaViewModel>
    {
        /// <summary>
        /// Layout that holds the ids looked up in the constructor. Nothing here inflates it, so the
        /// ViewGroup passed in must already contain those ids.
        /// </summary>
        public static int LayoutId => Resource.Layout.item_sumario_de_agenda;
 
        private readonly ImageView _imageViewMenu;
        private readonly ImageView _imageViewRoteiro;
        private readonly ImageView _imageViewTipo;
        private readonly TextView _textViewTitulo;
        private readonly TextView _textViewHorario;
        private readonly TextView _textViewResponsavel;
        private readonly TextView _textViewRoteiro;
 
        private ItemSumarioAgendaViewModel _viewModel;
        /// <summary>
        /// Starts as an empty set so the first ViewModel assignment has something to dispose. It is
        /// replaced, not cleared, on each rebind.
        /// </summary>
        private CompositeDisposable _dataBindings = new CompositeDisposable();
 
        public ItemSumarioAgendaView(ViewGroup root)
        {
            Root = root;
            _imageViewTipo = Root.FindViewById<ImageView>(Resource.Id.imageViewTipo);
            _textViewTitulo = Root.FindViewById<TextView>(Resource.Id.textViewTitulo);
            _imageViewMenu = Root.FindViewById<ImageView>(Resource.Id.imageViewMenu);
            _textViewRoteiro = Root.FindViewById<TextView>(Resource.Id.textViewRoteiro);
            _imageViewRoteiro = Root.FindViewById<ImageView>(Resource.Id.imageViewRoteiro);
            _textViewHorario = Root.FindViewById<TextView>(Resource.Id.textViewHorario);
            _textViewResponsavel = Root.FindViewById<TextView>(Resource.Id.textViewResponsavel);
        }
 
        public ViewGroup Root { get; }
 
        public ItemSumarioAgendaViewModel ViewModel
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

        private void AtualizarDataBinding()
        {
            // Disposing first stops the previously assigned view model from still writing into
            // these widgets once a new one is bound.
            _dataBindings?.Dispose();
            _dataBindings = new CompositeDisposable
            {
                BindIconeDoTipo(),
                BindTitulo(),
                BindNomeDoRoteiro(),
                BindHorario(),
                BindNomeDoResponsavel(),
                BindVisibilidadeDoIconeDoRoteiro(),
                BindVisibilidadeDoNomeDoRoteiro(),
            };
        }
 
        private IDisposable BindIconeDoTipo()
        {
            return ViewModel.WhenAnyValue(model => model.Tipo)
                .Subscribe(tipo => _imageViewTipo.SetImageResource(ObterIcone(tipo)));
        }
 
        private int ObterIcone(TiposDeEventoEnum tipo)
        {
            return tipo.ObterIcone();
        }
 
        private IDisposable BindTitulo()
        {
            // The title drives two targets: the text itself and, through StringParaViewState, the
            // visibility of the same TextView. Both are released together through this one
            // disposable.
            var disposable = new CompositeDisposable
            {
                this.OneWayBind(ViewModel, model => model.Titulo, v => v._textViewTitulo.Text),
                this.OneWayBind(ViewModel, model => model.Titulo, v => v._textViewTitulo.Visibility,
                    ConversoresDeValor.StringParaViewState)
            };
            return disposable;
        }
 
        private IDisposable BindNomeDoRoteiro()
        {
            return this.OneWayBind(ViewModel, model => model.NomeDoRoteiro, v => v._textViewRoteiro.Text);
        }
 
        private IDisposable BindHorario()
        {
            // The converted string feeds both Text and Visibility in one callback, so visibility
            // follows the formatted text rather than the raw Horario value.
            return ViewModel.WhenAnyValue(vm => vm.Horario)
                .Select(ItemSumarioAgendaViewModel.ConverterDataParaHoraPorExtenso)
                .Subscribe(horario =>
                {
                    _textViewHorario.Text = horario;
                    _textViewHorario.Visibility = ConversoresDeValor.StringParaViewState(horario);
                });
        }
 
        private IDisposable BindNomeDoResponsavel()
        {
            return this.OneWayBind(ViewModel, model => model.NomeDoResponsavel, v => v._textViewResponsavel.Text);
        }
 
        private IDisposable BindVisibilidadeDoIconeDoRoteiro()
        {
            // The icon here and the route name in the next method both follow
            // RoteiroEstaPreenchido, so they show and hide together. The name's text itself comes
            // from BindNomeDoRoteiro.
            return this.OneWayBind(ViewModel, vm => vm.RoteiroEstaPreenchido, v => v._imageViewRoteiro.Visibility,
                ConversoresDeValor.BooleanoParaViewState);
        }
 
        private IDisposable BindVisibilidadeDoNomeDoRoteiro()
        {
            return this.OneWayBind(ViewModel, vm => vm.RoteiroEstaPreenchido, v => v._textViewRoteiro.Visibility,
                ConversoresDeValor.BooleanoParaViewState);
        }
 
        /// <summary>
        /// Both factories expect the item root to contain a viewItemSumario group. The summary
        /// widgets are then looked up only inside that group.
        /// </summary>
        public static ItemSumarioAgendaView Make(ItemProgramadoAgendaView itemProgramadoView) =>
            new ItemSumarioAgendaView(itemProgramadoView.Root.FindViewById<ViewGroup>(Resource.Id.viewItemSumario));
 
        public static ItemSumarioAgendaView Make(ItemRealizadoAgendaView itemRealizadoView) =>
            new ItemSumarioAgendaView(itemRealizadoView.Root.FindViewById<ViewGroup>(Resource.Id.viewItemSumario));

        public ReactiveUI.IActivatableView Lifecycle { get; set; }
    }
}
