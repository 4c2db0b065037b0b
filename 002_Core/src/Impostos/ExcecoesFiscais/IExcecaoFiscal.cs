/*
 * Read-only tax exception record: name, owning empresa and deleted flag.
 */
namespace Core.Impostos.ExcecoesFiscais
{
    public interface IExcecaoFiscal
    {
        int ID { get; }
        string Nome { get; }
        int EmpresaID { get; }
        bool Excluido { get; }
    }
}
