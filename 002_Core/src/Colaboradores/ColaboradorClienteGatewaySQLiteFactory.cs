/*
 * Creates a ColaboradorClienteGatewaySQLite with its parameterless constructor, giving a new
 * instance on every call.
 */
using Core.Pedidos;

namespace Core.Colaboradores
{
    public static class ColaboradorClienteGatewaySQLiteFactory
    {
        public static ColaboradorClienteGatewaySQLite Make() => new ColaboradorClienteGatewaySQLite();
    }
}
