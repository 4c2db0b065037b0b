/*
 * Login-related messages: ask for a password update, report lost access, or report a blocked
 * collaborator.
 */
namespace Core.Pedidos.UI
{
    public interface INavegarParaTelaDeLoginPresenter
    {
        void SolicitarAtualizacaoDaSenha();
        void InformarPerdaDeAcesso();
        void InformarColaboradorBloqueado(string mensagemErro);
    }
}
