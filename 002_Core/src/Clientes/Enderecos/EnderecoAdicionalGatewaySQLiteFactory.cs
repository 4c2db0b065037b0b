/*
 * Hands out the SQLite-backed IEnderecoAdicionalGateway, creating a new instance on each call.
 */
using Core.Clientes.Enderecos;

namespace Core.Clientes.Enderecos
{
    public static class EnderecoAdicionalGatewaySQLiteFactory
    {
        public static IEnderecoAdicionalGateway Make()
        {
            return new EnderecoAdicionalGatewaySQLite();
        }
    }
}
