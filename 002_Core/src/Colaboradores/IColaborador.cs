/*
 * A colaborador of an account; every member is read-only except BloquearClientes.
 */
namespace Core.Colaboradores
{
    public interface IColaborador
    {
        int ID { get; }
        bool Administrador { get; }
        int ContaID { get; }
        string Nome { get; }
        bool BloquearClientes { get; set; }
    }
}
