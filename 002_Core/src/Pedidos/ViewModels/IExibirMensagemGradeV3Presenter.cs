/*
 * Shows a grade V3 message as either success or error.
 */
namespace Core.Pedidos.ViewModels
{
    public interface IExibirMensagemGradeV3Presenter
    {
        void Executar(string mensagem, TipoDaMensagem tipoDaMensagem);
    }
}
