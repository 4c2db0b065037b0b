/*
 * Minimal representada contract with an id, two names and a settable stock-control switch.
 */
namespace Core.Representadas
{
    public interface IRepresentada
    {
        int ID { get; }

        bool ControlarEstoque { get; set; }

        string RazaoSocial { get; }

        string NomeFantasia { get; }
    }
}
