/*
 * Lists tax exceptions as records or as picker items for the client edit screen.
 */
using System.Collections.Generic;
using Core.Clientes.NovaEdicaoCliente.Models;

namespace Core.Impostos.ExcecoesFiscais
{
    public interface IExcecaoFiscalGateway
    {
        List<IExcecaoFiscal> ObterExcecoesFiscais();
        List<ItemSeletorDTO> ObterExcecoesFiscaisParaSeletor();
    }
}
