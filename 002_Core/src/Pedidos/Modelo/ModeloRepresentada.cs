/*
 * Immutable Representada record whose Nome is the NomeFantasia, or the RazaoSocial when
 * NomeFantasia is null, empty or whitespace.
 */
namespace Core.Pedidos.Modelo
{
    public record ModeloRepresentada
    {
        public readonly int Id;
        public readonly string RazaoSocial;
        public readonly string NomeFantasia;
        public readonly bool ControlarEstoque;

        private string _nome;
        /// <summary>
        /// Computed at construction and cached; fields are readonly so the cache cannot go stale.
        /// </summary>
        public string Nome => _nome ?? (_nome = PreencherNome());

        /// <summary>
        /// Example: a whitespace-only NomeFantasia yields RazaoSocial, even when RazaoSocial is
        /// itself null.
        /// </summary>
        private string PreencherNome()
        {
            if (string.IsNullOrWhiteSpace(NomeFantasia))
            {
                return RazaoSocial;
            }

            return NomeFantasia;
        }

        public ModeloRepresentada(int id, string razaoSocial, string nomeFantasia, bool controlarEstoque = false)
        {
            Id = id;
            RazaoSocial = razaoSocial;
            NomeFantasia = nomeFantasia;
            ControlarEstoque = controlarEstoque;
            // Filling _nome here means the lazy branch of Nome runs again only when PreencherNome
            // returned null, that is, when NomeFantasia is blank and RazaoSocial is null.
            _nome = PreencherNome();
        }
    }
}
