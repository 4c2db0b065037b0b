/*
 * Reads client redes: one by ID, all of them, or as picker items.
 */
using System.Collections.Generic;
using Core.Clientes.NovaEdicaoCliente.Models;

namespace Core.Clientes.Redes
{
    public interface IRedeDeClientesGateway
    {
        RedeDeClientes ObterRedePorId(int redeID);
        List<RedeDeClientes> ObterRedes();
        List<ItemSeletorDTO> ObterRedesParaSeletor();
    }
}
