/*
 * Holds an IColaborador's values in memory without a database row. ID and ContaID are fixed at
 * construction, and Nome defaults to an empty string.
 */
namespace Core.Colaboradores
{
    public class ColaboradorStruct : IColaborador
    {
        public ColaboradorStruct(int id, bool administrador, int contaID, string nome = "")
        {
            ID = id;
            Administrador = administrador;
            ContaID = contaID;
            Nome = nome;
        }

        public int ID { get; private set; }
        public bool Administrador { get; set; }
        public int ContaID { get; private set; }
        public string Nome { get; }
        public bool BloquearClientes { get; set; }
    }
}
