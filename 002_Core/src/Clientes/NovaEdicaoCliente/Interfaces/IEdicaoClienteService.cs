/*
 * Backs the client edit screen: loads its model and form state, fills the tax exception, segment
 * and rede pickers, validates CPF/CNPJ, queries a CNPJ at the Receita, and saves or deletes. The
 * picker lists share the ItemSeletorDTO shape that IExcecaoFiscalGateway, ISegmentoClienteGateway
 * and IRedeDeClientesGateway also return.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Clientes.ConsultaNaReceita;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Infraestrutura.Validacao;

namespace Core.Clientes.NovaEdicaoCliente.Interfaces
{
    public interface IEdicaoClienteService
    {
        ModeloEdicaoCliente CarregarModeloEdicaoCliente(int clienteId);

        EdicaoClienteFormState ObterEdicaoClienteFormState(int clienteId);

        List<ItemSeletorDTO> ObterExcecoesFiscais();

        List<ItemSeletorDTO> ObterSegmentos();

        List<ItemSeletorDTO> ObterRedes();

        int SalvarCliente(EdicaoClienteFormState formState);

        void ExcluirCliente(int clienteId);

        bool PermitirExcluirCliente();

        ErroValidacao ValidarCpfCnpj(EdicaoClienteFormState formState);

        /// <summary>
        /// This is the only member here that returns a Task.
        /// </summary>
        Task<RetornoConsultarClientePorCnpjNaReceita> ConsultarCnpjNaReceita(string cnpj);
    }
}
