/*
 * Returns a new LimiteCreditoService as the ILimiteCreditoService implementation on every call.
 */
using Core.Clientes.LimiteDeCredito.Interfaces;

namespace Core.Clientes.LimiteDeCredito
{
    public static class LimiteCreditoServiceFactory
    {
        public static ILimiteCreditoService Make() => new LimiteCreditoService();
    }
}
