/*
 * Reactive view model for the order line shown on a completed agenda entry. A snapshot sets the
 * id, the status and the formatted text, and a subscription made in the constructor keeps
 * EhVisivel in step with that text. Resetting to the placeholder empties the text, which in turn
 * hides the line.
 */
using System;
using Core.Pedidos;
using ReactiveUI;


namespace Core.Agenda.UI
{
    public sealed class ItemRealizadoPedidoViewModel : ReactiveObject
    {
        /// <summary>
        /// Written only by the Texto subscription set up in InitBindings.
        /// </summary>
        private bool _ehVisivel;
        private StatusDoPedido? _status;
        private string _texto = string.Empty;

        public ItemRealizadoPedidoViewModel()
        {
            this.InitBindings();
        }
        
        public bool EhVisivel
        {
            get => _ehVisivel;
            private set => this.RaiseAndSetIfChanged(ref _ehVisivel, value);
        }
        public int? Id { get; private set; }
        public StatusDoPedido? Status
        {
            get => _status;
            private set => this.RaiseAndSetIfChanged(ref _status, value);
        }

        public string Texto
        {
            get => _texto;
            private set => this.RaiseAndSetIfChanged(ref _texto, value);
        }

        public void AtualizarViewState(ItemRealizadoPedidoViewState viewState)
        {
            if (viewState == null)
            {
                this.AtualizarEstadoParaPlaceholder();
                return;
            }

            // Id has a plain setter and raises no change notification, unlike Status and Texto.
            this.Id = viewState.Id;
            this.Status = viewState.Status;
            this.Texto = ObterTextoAtualizado(viewState);
        }
        
        public void AtualizarEstadoParaPlaceholder()
        {
            this.Id = null;
            this.Status = null;
            this.Texto = String.Empty;
        }
        
        /// <summary>
        /// Cancelled orders get a different label: with Numero 42, a cancelled order reads "Pedido
        /// cancelado #42" and any other status reads "Pedido #42".
        /// </summary>
        public static string ObterTextoAtualizado(ItemRealizadoPedidoViewState viewState)
        {
            return viewState.Status == StatusDoPedido.Cancelado
                ? String.Format("Pedido cancelado #{0}", viewState.Numero)
                : String.Format("Pedido #{0}", viewState.Numero);
        }

        private void InitBindings()
        {
            // WhenAnyValue emits the current value on subscribe, so the initial empty text sets
            // EhVisivel to false at once; any later non-blank text shows the line.
            this.WhenAnyValue(vm => vm.Texto)
                .Subscribe((texto) =>
                {
                    this.EhVisivel = !String.IsNullOrWhiteSpace(texto);
                });
        }
    }
}
