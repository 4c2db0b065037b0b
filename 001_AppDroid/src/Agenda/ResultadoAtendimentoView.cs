/*
 * Binds one agenda result item: check-in indicators, description, result chip, linked order and
 * overall visibility, all driven by a `ResultadoViewModel`. The view wraps an existing layout
 * `ViewGroup` and looks up its child widgets once. Bindings exist only while `Lifecycle` is
 * activated and a view model is set. Any change to either disposes the current set of bindings and
 * rebuilds them, so subscriptions never outlive activation or point at a previous view model.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using App.Droid.Utils.UI.Converters;
using App.Droid.Utils;
using Core.Agenda;
using Core.Agenda.UI;
using Core.Pedidos;
using Google.Android.Material.Chip;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace App.Droid.Agenda
{
    public sealed class ResultadoAtendimentoView : IViewFor<Core.Agenda.UI.ResultadoViewModel>, IActivatableView
    {
        /// <summary>
        /// Holds every subscription of the current binding pass, so one `Dispose` call tears them
        /// all down.
        /// </summary>
        private IDisposable _dataBindings;
        private ResultadoViewModel _viewModel;
        private readonly ColorStateList _corNormal;

        public LifecycleViewModel Lifecycle { get; } = new LifecycleViewModel();

        private ResultadoAtendimentoView(ViewGroup root) 
        {
            Root = root;
            ImageViewResultadoCheckIn = Root.FindViewById<ImageView>(Resource.Id.image_view_resultado_check_in);
            TextViewResultadoCheckIn = Root.FindViewById<TextView>(Resource.Id.text_view_resultado_check_in);
            ImageViewResultadoPedido = Root.FindViewById<AppCompatImageView>(Resource.Id.image_view_resultado_pedido);
            // Captures the order icon's tint as defined in the layout, before any status coloring
            // is applied, so it can serve as the default color when converting order status.
            _corNormal = ImageViewCompat.GetImageTintList(ImageViewResultadoPedido);
            TextViewResultadoPedido = Root.FindViewById<AppCompatTextView>(Resource.Id.text_view_resultado_pedido);
            AtendimentoDescricao = Root.FindViewById<TextView>(Resource.Id.resultado_atendimento_descricao);
            ResultadoAtendimento = Root.FindViewById<Chip>(Resource.Id.resultado_atendimento);
            // `WhenAnyValue` emits the current value immediately, so this runs once during
            // construction and returns early because no view model is set yet.
            Lifecycle.WhenAnyValue(x => x.IsActivated)
                .Subscribe(_ => AtualizarDataBinding());
        }

        public static int LayoutId => Resource.Layout.agenda_resultados_item;

        /// <summary>
        /// The cast accepts only a `ResultadoViewModel` or null; any other type throws.
        /// </summary>
        object IViewFor.ViewModel 
        {
            get => ViewModel;
            set => ViewModel = (ResultadoViewModel)value;
        }
        
        public ResultadoViewModel ViewModel
        {
            get => _viewModel;
            // Setting the view model rebinds at once, provided the lifecycle is active.
            set
            {
                _viewModel = value;
                AtualizarDataBinding();
            }
        }

        public Context Context => Root.Context;

        public ViewGroup Root { get; }
        public ImageView ImageViewResultadoCheckIn { get; }
        public AppCompatImageView ImageViewResultadoPedido { get; }
        public TextView AtendimentoDescricao { get; }
        public Chip ResultadoAtendimento { get; }
        public AppCompatTextView TextViewResultadoPedido { get; }
        public TextView TextViewResultadoCheckIn { get; }

        /// <summary>
        /// The parent must contain a `resultado_atendimento_item` group, and all child lookups are
        /// made inside it.
        /// </summary>
        public static ResultadoAtendimentoView Make(View parent) 
        {
            return new ResultadoAtendimentoView(
                parent.FindViewById<ViewGroup>(Resource.Id.resultado_atendimento_item)
            );
        }

        /// <summary>
        /// Existing bindings are always disposed first, even when no new ones will be created, so
        /// deactivating or clearing the view model leaves nothing subscribed.
        /// </summary>
        private void AtualizarDataBinding() 
        {
            _dataBindings?.Dispose();
            if (!Lifecycle.IsActivated || ViewModel == null)
            {
                return;
            }

            _dataBindings = new CompositeDisposable 
            {
                BindImageViewResultadoCheckIn(),
                BindTextViewResultadoCheckIn(),
                BindAtendimentoDescricao(),
                BindResultadoAtendimento(),
                BindResultadoPedido(),
                BindVisibilidade()
            };
        }

        /// <summary>
        /// Both the text and its visibility follow `Descricao`, through a converter from text to
        /// view state.
        /// </summary>
        private IDisposable BindAtendimentoDescricao() 
        {
            return new CompositeDisposable
            {
                this.OneWayBind(ViewModel, model => model.Descricao, view => view.AtendimentoDescricao.Text),
                this.OneWayBind(ViewModel, model => model.Descricao, view => view.AtendimentoDescricao.Visibility, ConversoresDeValor.StringParaViewState)
            };
        }

        private IDisposable BindResultadoAtendimento() 
        {
            return new CompositeDisposable
            {
                this.OneWayBind(ViewModel, model => model.Resultado, view => view.ResultadoAtendimento.Text),
                this.OneWayBind(ViewModel, vm => vm.Resultado, view => view.ResultadoAtendimento.Visibility, ConversoresDeValor.StringParaViewState)
            };
        }

        private IDisposable BindImageViewResultadoCheckIn() 
        {
            return this.OneWayBind(ViewModel, model => model.PossuiCheckIn,
                view => view.ImageViewResultadoCheckIn.Visibility,
                ConversoresDeValor.BooleanoParaViewState
            );
        }

        private IDisposable BindTextViewResultadoCheckIn() 
        {
            return this.OneWayBind(ViewModel, model => model.PossuiCheckIn,
                view => view.TextViewResultadoCheckIn.Visibility,
                ConversoresDeValor.BooleanoParaViewState
            );
        }

        /// <summary>
        /// Both `Pedido` and its `Status` are read directly, so `ViewModel.Pedido` must not be null
        /// when binding starts. The status is mapped to a color for the text and also for the icon
        /// tint. Both the icon and the text forward clicks to the same order handler.
        /// </summary>
        private IDisposable BindResultadoPedido() 
        {
            return new CompositeDisposable
            {
                this.OneWayBind(ViewModel, vm => vm.Pedido.Texto, view => view.TextViewResultadoPedido.Text),
                this.OneWayBind(ViewModel, vm => vm.Pedido.EhVisivel, view => view.TextViewResultadoPedido.Visibility, ConversoresDeValor.BooleanoParaViewState),
                this.OneWayBind(ViewModel, vm => vm.Pedido.EhVisivel, view => view.ImageViewResultadoPedido.Visibility, ConversoresDeValor.BooleanoParaViewState),
                ViewModel.Pedido.WhenAnyValue(vm => vm.Status)
                    .Select(ConverterStatusDoPedidoParaCorResource)
                    .Subscribe(cor => TextViewResultadoPedido.SetTextColor(cor)),
                ViewModel.Pedido.WhenAnyValue(vm => vm.Status)
                    .Select(ConverterStatusDoPedidoParaCorResource)
                    .Subscribe(cor => ImageViewResultadoPedido.SupportImageTintList = cor),
                ImageViewResultadoPedido
                    .Events().Click
                    .Subscribe(_ => ViewModel.Pedido.NotificarPedidoClicado(Root.Context)),
                TextViewResultadoPedido
                    .Events().Click
                    .Subscribe(_ => ViewModel.Pedido.NotificarPedidoClicado(Root.Context))
            };
        }

        /// <summary>
        /// Shows or hides the whole item root from the view model's `Visivel` flag.
        /// </summary>
        private IDisposable BindVisibilidade() 
        {
            return this.OneWayBind(ViewModel, vm => vm.Visivel, view => view.Root.Visibility, ConversoresDeValor.BooleanoParaViewState);
        }

        /// <summary>
        /// Passes the layout's original tint along so the shared converter has a default color for
        /// any status it does not map.
        /// </summary>
        private ColorStateList ConverterStatusDoPedidoParaCorResource(StatusDoPedido? status) 
        {
            return ItemRealizadoPedidoViewModelExtensions.ConverterStatusDoPedidoParaCorResource(Root.Context, _corNormal, status);
        }
    }

    /// <summary>
    /// Maps an event type to its drawable resource.
    /// </summary>
    public static class TiposDeEventoEnumExtensions
    {
        public static int ObterIcone(this TiposDeEventoEnum @this)
        {
            switch (@this)
            {
                case TiposDeEventoEnum.Ligacao: return Resource.Drawable.icon_evento_telefone;
                case TiposDeEventoEnum.Outros: return Resource.Drawable.icon_evento_alerta;
                case TiposDeEventoEnum.Visita: return Resource.Drawable.icon_evento_clientes;
                case TiposDeEventoEnum.TarefaWeb: return Resource.Drawable.icon_evento_tarefa_web;
                case TiposDeEventoEnum.Email: return Resource.Drawable.icon_evento_email;
                // Any type not listed above, including values added later, falls back to the
                // service icon.
                default: return Resource.Drawable.icon_evento_atendimento;
            }
        }
    }
}
