/*
 * Holds the view state and a reactive view model for showing an atendimento result.
 * ResultadoViewState is immutable and derives Visivel once from its other fields.
 * ResultadoViewModel copies a state into change-notifying properties and passes the order part to
 * its own ItemRealizadoPedidoViewModel. A null state resets the view model to the empty
 * placeholder, which is not visible.
 */
using ReactiveUI;

namespace Core.Agenda.UI
{
    public sealed class ResultadoAtendimentoViewState
    {
        public ResultadoAtendimentoViewState(int Id, string nome = "")
        {
            this.Id = Id;
            Nome = nome;
        }

        public int Id { get; }
        public string Nome { get; }
    }

    public sealed class ResultadoViewState
    {
        public ResultadoViewState(
            string resultado = "",
            string descricao = "",
            bool possuiCheckIn = false,
            ItemRealizadoPedidoViewState? pedido = null)
        {
            Resultado = resultado;
            Descricao = descricao;
            PossuiCheckIn = possuiCheckIn;
            Pedido = pedido;
            // Visivel is get-only, so it is computed here and must come after the assignments it
            // reads.
            Visivel = ComputarValorDaPropriedadeVisivel();
        }

        public string Resultado { get; }
        public string Descricao { get; }
        public bool PossuiCheckIn { get; }
        public ItemRealizadoPedidoViewState? Pedido { get; }
        public bool Visivel { get; }
        public string PedidoPorExtenso => ItemRealizadoPedidoViewModel.ObterTextoAtualizado(Pedido);

        /// <summary>
        /// Sample content with check-in set, so this state is visible.
        /// </summary>
        public static ResultadoViewState CreateLoremIpsum() => new(
            "Resultado Atendimento",
            "What is your attitude as a small town businessman when it comes to advertising or taking help of an advertising design agency to provide creative desig…",
            possuiCheckIn: true);

        public static ResultadoViewState CreatePlaceholder() => new();

        /// <summary>
        /// Both arguments are dereferenced, so neither may be null; the orders are compared with
        /// their own equivalence rule.
        /// </summary>
        public static bool SaoConteudosEquivalentes(ResultadoViewState item, ResultadoViewState outroItem)
        {
            return ItemRealizadoPedidoViewState.SaoConteudosEquivalentes(item.Pedido, outroItem.Pedido) &&
                item.Resultado == outroItem.Resultado &&
                item.Descricao == outroItem.Descricao &&
                item.PossuiCheckIn == outroItem.PossuiCheckIn &&
                item.Visivel == outroItem.Visivel;
        }

        /// <summary>
        /// Visivel is true when any of these holds: the result has text, the description has text,
        /// there is a check-in, or there is an order. All defaults give false, and a Resultado of
        /// only spaces also counts as empty.
        /// </summary>
        private bool ComputarValorDaPropriedadeVisivel() => !string.IsNullOrWhiteSpace(Resultado)
                    || !string.IsNullOrWhiteSpace(Descricao)
                    || PossuiCheckIn
                    || !(Pedido is null);
    }

    public sealed class ResultadoViewModel : ReactiveObject
    {
        private string _resultado;
        private string _descricao;
        private bool _possuiCheckIn = false;
        private bool _visivel = false;

        public string Resultado { get => _resultado; private set => this.RaiseAndSetIfChanged(ref _resultado, value); }
        public string Descricao { get => _descricao; private set => this.RaiseAndSetIfChanged(ref _descricao, value); }
        public bool PossuiCheckIn { get => _possuiCheckIn; private set => this.RaiseAndSetIfChanged(ref _possuiCheckIn, value); }
        public bool Visivel { get => _visivel; private set => this.RaiseAndSetIfChanged(ref _visivel, value); }
        public ItemRealizadoPedidoViewModel Pedido { get; } = new();

        public void AtualizarViewState(ResultadoViewState viewState)
        {
            // A null state is replaced by the placeholder, which re-enters this method with a
            // non-null state, so the recursion is only one level deep.
            if (viewState is null)
            {
                AtualizarEstadoParaPlaceholder();
                return;
            }

            // The order view model gets the possibly null Pedido directly, while the scalar
            // properties raise change notifications only when their values differ.
            Pedido.AtualizarViewState(viewState.Pedido);
            PossuiCheckIn = viewState.PossuiCheckIn;
            Descricao = viewState.Descricao;
            Resultado = viewState.Resultado;
            Visivel = viewState.Visivel;
        }

        public void AtualizarEstadoParaPlaceholder() => AtualizarViewState(ResultadoViewState.CreatePlaceholder());
    }
}
