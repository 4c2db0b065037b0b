/*
 * Client persistence port: reads by ID in a light form or a complete form, paged search, the read
 * models for the data tab and the edit form, and save and delete. SalvarCliente takes the edit
 * form state and returns an int, the same signature IEdicaoClienteService exposes.
 */
using System.Collections.Generic;
using Core.Clientes.AbaDados.Models;
using Core.Clientes.NovaEdicaoCliente.Models;

namespace Core.Clientes
{
    public interface IClienteGateway
    {
        ICliente ObterPorID(int clienteID);
        ICliente ObterClienteCompletoPorID(int clienteId);
        IEnumerable<Cliente> Buscar(string pesquisa, DadosPaginacaoConsultaClientes dadosPaginacao);
        ClienteAbaDadosModel ObterClienteParaAbaDados(int clienteId);
        EdicaoClienteFormState ObterEdicaoClienteFormState(int clienteId);
        int SalvarCliente(EdicaoClienteFormState formState);
        void ExcluirCliente(int clienteId);
    }
}
