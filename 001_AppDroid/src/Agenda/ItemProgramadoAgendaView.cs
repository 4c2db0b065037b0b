/*
 * Wraps an inflated Android layout for a scheduled agenda item and turns its widgets into a
 * ReactiveUI view that raises events to whoever owns the list. The constructor looks up the child
 * views, builds the header and summary subviews and a popup menu, and wires the card and menu
 * clicks once for the object's whole life. Each assignment to ViewModel passes its Sumario to both
 * subviews and rebuilds every per-model binding, disposing the previous set first. This lets the
 * same view be reused for another item. Setting Lifecycle forwards the same value to the header
 * and summary subviews.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App.Droid.Extensions;
using App.Droid.Navegacao;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Converters;
using Core.Agenda.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;
using Google.Android.Material.Chip;
using ReactiveUI;
using ReactiveMarbles.ObservableEvents;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AndroidX.CardView.Widget;

namespace App.Droid.Agenda
{
    public class ItemProgramadoAgendaView : IViewFor<ItemProgramadoAgendaViewModel>, IActivatableView
    {
        /// <summary>
        /// The card-click, edit and delete events carry the Sumario.Id of the view model bound at
        /// the moment of the click.
        /// </summary>
        public event EventHandler<int> AoClicar;
        public event EventHandler<int> AoClicarNoPopupMenuDeEdicao;
        public event EventHandler<int> AoClicarNoPopupMenuDeExclusao;
        /// <summary>
        /// Carries the bound view model's ViewState, read when the button is clicked, instead of an
        /// id.
        /// </summary>
        public event EventHandler<ItemProgramadoAgendaViewState> AoClicarNoBotaoDeAcao;

        private IActivatableView _lifecycle;
        private ItemProgramadoAgendaViewModel _viewModel;
        /// <summary>
        /// Starts as an empty composite so the first AtualizarDataBinding has something to dispose;
        /// it is replaced on every ViewModel assignment.
        /// </summary>
        private CompositeDisposable _dataBindings = new();

        public ItemProgramadoAgendaView(ViewGroup root)
        {
            Root = root;

            CardView = Root.FindViewById<CardView>(Resource.Id.itemProgramadoAgenda_cardView);
            RippleDrawableService.AtribuirRippleEffect(CardView);
            ContadorDeDiasAtrasados = Root.FindViewById<Chip>(Resource.Id.itemProgramadoAgenda_contadorDeDiasAtrasado);
            ButtonAcao = Root.FindViewById<Button>(Resource.Id.itemProgramadoAgenda_buttonAcao);
            ImageViewTelefone = Root.FindViewById<ImageView>(Resource.Id.itemProgramadoAgenda_telefone_iconView);
            ImageViewMapa = Root.FindViewById<ImageView>(Resource.Id.itemProgramadoAgenda_endereco_iconView);

            // The subviews are created before any view model exists; their ViewModel and Lifecycle
            // are filled in later by this class's setters.
            Header = ItemHeaderAgendaView.Make(this);
            Sumario = ItemSumarioAgendaView.Make(this);

            var imageViewPopupMenu = Root.FindViewById<ImageView>(Resource.Id.itemProgramadoAgenda_iconPopupMenu);
            PopupMenu = new PopupMenuView<ImageView>(imageViewPopupMenu, Resource.Menu.item_programado_agenda_popup)
            {
                AoInflarMenu = menu =>
                {
                    menu.AtribuirCorAoTituloDoMenuItem(Resource.Id.popupMenu_itemProgramadoAgenda_excluir, Color.Red);
                }
            };

            ButtonAcao = Root.FindViewById<Button>(Resource.Id.itemProgramadoAgenda_buttonAcao);
            CheckInEmAberto = Root.FindViewById<Chip>(Resource.Id.itemProgramadoAgenda_checkInEmAberto);

            // These subscriptions are made once and are not part of _dataBindings. They read
            // ViewModel only when fired, so they always act on whichever model is bound at that
            // time.
            InicializarEventos();
        }

        public CardView CardView { get; }
        public Chip ContadorDeDiasAtrasados { get; }
        public Chip CheckInEmAberto { get; }
        public Button ButtonAcao { get; }
        public ImageView ImageViewTelefone { get; }
        public ImageView ImageViewMapa { get; }
        public static int LayoutId => Resource.Layout.item_programado_agenda;
        public IDialogView DialogView { get; set; }
        public ItemHeaderAgendaView Header { get; }
        public ItemSumarioAgendaView Sumario { get; }
        public PopupMenuView<ImageView> PopupMenu { get; }

        public IActivatableView Lifecycle
        {
            get => _lifecycle;
            set
            {
                _lifecycle = value;
                Header.Lifecycle = _lifecycle;
                Sumario.Lifecycle = _lifecycle;
            }
        }

        public ViewGroup Root { get; }

        public ItemProgramadoAgendaViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                // The value must not be null, because its Sumario is read right away. The header
                // and the summary receive the same Sumario object, and the bindings are then
                // rebuilt for the new instance.
                _viewModel = value;
                Header.ViewModel = _viewModel.Sumario;
                Sumario.ViewModel = _viewModel.Sumario;
                AtualizarDataBinding();
            }
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (ItemProgramadoAgendaViewModel)value;
        }

        private void InicializarEventos()
        {
            // The filter drops clicks that arrive before any view model has been assigned.
            CardView.Events().Click
                .Where(_ => ViewModel is not null)
                .Subscribe(_ => AoClicar?.Invoke(this, ViewModel.Sumario.Id));

            PopupMenu.AoSelecionarItemDoMenu
                .Subscribe(item =>
                {
                    // Menu items other than edit and delete are ignored.
                    if (item.ItemId == Resource.Id.popupMenu_itemProgramadoAgenda_editar)
                    {
                        AoClicarNoPopupMenuDeEdicao?.Invoke(this, ViewModel.Sumario.Id);
                    }
                    else if (item.ItemId == Resource.Id.popupMenu_itemProgramadoAgenda_excluir)
                    {
                        AoClicarNoPopupMenuDeExclusao?.Invoke(this, ViewModel.Sumario.Id);
                    }
                });
        }

        private void AtualizarDataBinding()
        {
            // Disposing the old set keeps exactly one set of subscriptions per item. Without it,
            // after the view is reused for another model, the old model's changes would still
            // write into these widgets. Each icon or button click would also fire once for every
            // earlier binding.
            _dataBindings?.Dispose();
            _dataBindings = new()
            {
                BindContadorDeDiasAtrasados(),
                BindButtonAcaoText(),
                BindButtonAcaoOnClick(),
                BindVisibilidadeDoIconeDoMapa(),
                BindVisibilidadeDoIconeDoTelefone(),
                BindAcaoDoIconeDoMapa(),
                BindAcaoDoIconeDoTelefone(),
                BindCheckIn(),
                BindPopupMenuVisibilidade()
            };
        }

        /// <summary>
        /// Groups two bindings in one disposable so the chip's visibility and its text are torn
        /// down together. The text comes from Sumario.Horario through the view model's static label
        /// function.
        /// </summary>
        private IDisposable BindContadorDeDiasAtrasados()
        {
            var disposables = new CompositeDisposable();

            disposables.Add(this.OneWayBind(ViewModel,
                                vm => vm.VisibilidadeDoContadorDeDiasAtrasados,
                                view => view.ContadorDeDiasAtrasados.Visibility,
                                ConversoresDeValor.BooleanoParaViewState));

            disposables.Add(this.OneWayBind(ViewModel,
                                vm => vm.Sumario.Horario,
                                view => view.ContadorDeDiasAtrasados.Text,
                                ItemProgramadoAgendaViewModel.ObterLabelDoTempoQueOEventoEstaAtrasado));

            return disposables;
        }

        private IDisposable BindAcaoDoIconeDoMapa()
        {
            // The extension it calls returns without navigating when no address is filled in.
            return ImageViewMapa.Events().Click
                .Subscribe(_ => ViewModel.NotificarEnderecoClicado(Root.Context));
        }

        private IDisposable BindAcaoDoIconeDoTelefone()
        {
            // The extension it calls returns without dialing when no phone number is filled in.
            return ImageViewTelefone.Events().Click
                .Subscribe(_ => ViewModel.NotificarTelefoneClicado(Root.Context));
        }

        private IDisposable BindVisibilidadeDoIconeDoMapa()
        {
            return this.OneWayBind(ViewModel,
                vm => vm.EnderecoEstaPreenchido,
                view => view.ImageViewMapa.Visibility,
                ConversoresDeValor.BooleanoParaViewState);
        }

        private IDisposable BindVisibilidadeDoIconeDoTelefone()
        {
            return this.OneWayBind(ViewModel,
               vm => vm.TelefoneEstaPreenchido,
               view => view.ImageViewTelefone.Visibility,
               ConversoresDeValor.BooleanoParaViewState);
        }

        private IDisposable BindButtonAcaoText()
        {
            return this.OneWayBind(ViewModel,
                vm => vm.Acao.Descricao,
                view => view.ButtonAcao.Text);
        }

        private IDisposable BindButtonAcaoOnClick()
        {
            return ButtonAcao.Events().Click
                .Subscribe(args => AoClicarNoBotaoDeAcao?.Invoke(this, ViewModel.ViewState));
        }

        private IDisposable BindCheckIn()
        {
            return this.OneWayBind(ViewModel,
                vm => vm.CheckInEmAberto,
                view => view.CheckInEmAberto.Visibility,
                ConversoresDeValor.BooleanoParaViewState);
        }

        private IDisposable BindPopupMenuVisibilidade()
        {
            // Watches Editavel on the instance bound at this moment. WhenAnyValue delivers the
            // current value at once, so the menu icon is shown or hidden immediately, and later
            // changes toggle it.
            return ViewModel.WhenAnyValue(vm => vm.Editavel)
                .Subscribe(editavel =>
                {
                    if (editavel)
                    {
                        PopupMenu.Exibir();
                        return;
                    }

                    PopupMenu.Esconder();
                });
        }

        public static ItemProgramadoAgendaView Inflate(Context context, ViewGroup root, bool attachToRoot)
        {
            // With attachToRoot true, Android's inflater returns root itself, so the lookups
            // search the whole parent. With false, it returns the newly inflated layout.
            return new ItemProgramadoAgendaView(LayoutInflater.FromContext(context).Inflate(LayoutId, root, attachToRoot) as ViewGroup);
        }
    }
}
