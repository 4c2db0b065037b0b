/*
 * Refreshes view model data after a wait, depending on the kind of update.
 */
using System.Threading.Tasks;

namespace Core.Pedidos.ViewModels
{
    public interface IAoAtualizarVariacaoSelecionada
    {
        Task AtualizarDadosDaViewModel(int tempoDeEspera, TipoAtualizacao tipoAtualizacao);
    }
}
