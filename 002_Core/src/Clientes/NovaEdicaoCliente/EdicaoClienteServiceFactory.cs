/*
 * Wires an edit-customer service to its SQLite-backed gateways and returns it only as
 * IEdicaoClienteService. Most gateways come from their own factories, but the fiscal-exception and
 * segment gateways are created directly. Each call to Make builds a new service with a new set of
 * gateways.
 */
using Core.Clientes.Redes;
using Core.Clientes.Segmentos;
using Core.Colaboradores;
using Core.Configuracoes;
using Core.Emails;
using Core.Impostos.ExcecoesFiscais;
using Core.Telefones;

namespace Core.Clientes.NovaEdicaoCliente
{
    public static class EdicaoClienteServiceFactory
    {
        public static Interfaces.IEdicaoClienteService Make()
        {
            var configuracoesGateway = ConfiguracoesGatewayFactory.Make();
            var clienteGateway = ClienteGatewaySQLiteFactory.Make();
            var telefoneGateway = TelefoneGatewaySQLiteFactory.Make();
            var emailGateway = EmailGatewaySQLiteFactory.Make();
            var colaboradorGateway = ColaboradorGatewaySQLiteFactory.Make();
            var excecaoFiscalGateway = new ExcecaoFiscalGatewaySQLite();
            var segmentoGateway = new SegmentacaoClientesGatewaySQLite();
            var redeGateway = RedeDeClientesGatewaySQLiteFactory.Make();

            // Arguments follow the constructor's parameter order.
            return new EdicaoClienteService(
                configuracoesGateway,
                clienteGateway,
                telefoneGateway,
                emailGateway,
                colaboradorGateway,
                excecaoFiscalGateway,
                segmentoGateway,
                redeGateway);
        }
    }
}
