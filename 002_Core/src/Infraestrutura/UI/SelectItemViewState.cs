namespace Core.Infraestrutura
{
    /// <summary>
    /// Representação somente de leitura de um item de select (util, por exemplo,
    /// para exibir em tela o texto do item que está selecionado).
    /// </summary>
    public sealed class SelectItemViewState
    {
        public SelectItemViewState(int id, string texto)
        {
            Id = id;
            Texto = texto;
        }

        public int Id { get; }
        public string Texto { get; }
        public bool OpcaoVazia => Id == SelectItemViewModel.IdDeOpcaoVazia;

        /// <summary>
        /// Uses the empty-option id, so OpcaoVazia is true; a null text becomes empty.
        /// </summary>
        public static SelectItemViewState CreatePlaceholder(string texto = null) => 
            new SelectItemViewState(SelectItemViewModel.IdDeOpcaoVazia, texto ?? string.Empty);

        public static SelectItemViewState CreateOpcaoVazia(string texto = null) => CreatePlaceholder(texto);
    }
}
