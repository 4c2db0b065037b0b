/*
 * Converts item quantity text between display and editing: edit fields show "0" as empty, and an
 * empty display value is shown as "0".
 */
namespace Core.Infraestrutura.Utils
{
    public static class ApresentarQuantidadeDoItem
    {
        public static string ParaCampoDeEdicao(string valor)
        {
            return valor == "0"
                ? ""
                : valor;
        }

        public static string ParaCampoDeExibicao(string valor)
        {
            return valor == ""
                ? "0"
                : valor;
        }
    }
}
