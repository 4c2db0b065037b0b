/*
 * Order type record: id, name, company and a deleted flag.
 */
namespace Core.Pedidos.TiposDePedido
{
    public interface ITipoPedido
    {
        int ID { get; }
        string Nome { get; }
        int EmpresaId { get; }
        bool Excluido { get; }
    }
}
