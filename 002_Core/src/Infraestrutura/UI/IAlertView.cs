/*
 * Shows a one-button message, or a yes/no question whose answer comes back as a bool. The button
 * colors and host view are optional and default to null.
 */
using System.Threading.Tasks;

namespace Core.Infraestrutura.UI
{
    public interface IAlertView
    {
        Task ExibirMensagem(string titulo, string descricao, string textoBotao, string corTextoBotao = null, object view = null);
        Task<bool> ExibirPergunta(string titulo, string descricao, string textoAfirmativo, string textoNegativo, string corTextoPositivo = null, string corTextoNegativo = null);
    }
}
