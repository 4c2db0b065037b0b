/*
 * Message kinds: success or error.
 */
namespace Core.Pedidos.ViewModels
{
    public enum TipoDaMensagem
    {
        MensagemDeSucesso,
        MensagemDeErro
    }
}
