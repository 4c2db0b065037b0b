/*
 * Wires an AbaDadosService for one client, using SQLite gateways from their factories plus a new
 * TagDeClienteService and TitulosGatewaySQLite.
 */
using Core.Clientes.AbaDados.Interfaces;
using Core.Clientes.Enderecos;
using Core.Clientes.MotivoBloqueio;
using Core.Clientes.Redes;
using Core.Clientes.Titulos;
using Core.Emails;
using Core.Empresas;
using Core.Telefones;

namespace Core.Clientes.AbaDados;

public static class AbaDadosServiceFactory
{
    /// <summary>
    /// empresaId reaches only the account gateway, which supplies the plan for the titles and
    /// credit-limit checks; each call returns a new service with empty caches.
    /// </summary>
    public static IAbaDadosService Make(int empresaId, int clienteId)
    {
        return new AbaDadosService(
            clienteId: clienteId,
            clienteGateway: ClienteGatewaySQLiteFactory.Make(),
            tagDeClienteService: new TagDeClienteService(),
            redeDeClientesGateway: RedeDeClientesGatewaySQLiteFactory.Make(),
            emailGateway: EmailGatewaySQLiteFactory.Make(),
            telefoneGateway: TelefoneGatewaySQLiteFactory.Make(),
            enderecoAdicionalGateway: EnderecoAdicionalGatewaySQLiteFactory.Make(),
            titulosGateway: new TitulosGatewaySQLite(),
            contaGateway: ContaGatewaySQLiteFactory.Make(empresaId),
            motivoBloqueioClienteGateway: MotivoBloqueioClienteGatewaySQLiteFactory.Make()
        );
    }
}
