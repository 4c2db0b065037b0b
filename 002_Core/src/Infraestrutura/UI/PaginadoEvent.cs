/*
 * Carries the page used for a paged load together with a total count.
 */
namespace Core.Infraestrutura.UI
{
    public sealed class PaginadoEvent
    {
        public PaginadoEvent(Paginacao paginacao, int total)
        {
            Paginacao = paginacao;
            Total = total;
        }

        public Paginacao Paginacao { get; }
        public int Total { get; }
    }
}
