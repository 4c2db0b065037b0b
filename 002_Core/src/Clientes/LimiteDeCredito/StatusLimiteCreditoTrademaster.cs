/*
 * Credit limit status codes starting at 1, so zero matches no member.
 */
namespace Core.Clientes.LimiteDeCredito
{
    public enum StatusLimiteCreditoTrademaster
    {
        NaoAplicavel = 1,
        NaoDefinido,
        EmAnalise,
        Reprovado,
        Aprovado,
        Erro,
        Bloqueado
    }
}
