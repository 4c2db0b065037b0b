/*
 * Client listing controller backed by ClienteGatewaySQLite. The first page comes from a search
 * without paging data. Later pages are fetched after the last shown client's NomeOrdenavel and ID,
 * then appended to RegistrosAtuais. Adding is allowed only when PermitirAdicionar is set and any
 * integration config permits client registration. Editing is never allowed.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;
using System.Linq;
using Sessao = Core.Infraestrutura.Utils.Sessao;

namespace Core.Clientes
{
    public class ListagemClientesController : ListagemController<Cliente>
    {
        private readonly ClienteGatewaySQLite _clienteGatewaySqlite;

        public bool PermitirAdicionar = true;

        public ListagemClientesController(IDeviceContext context) : base(context)
        {
            _clienteGatewaySqlite = ClienteGatewaySQLiteFactory.Make();
        }

        public override IEnumerable<Cliente> BuscarRegistros(
            string pesquisa = null,
            TipoPesquisa opcaoPesquisa = TipoPesquisa.Tipo0)
        {
            // The search option is not used, and null paging data asks for the rows from the
            // start.
            var resultadoPesquisa = _clienteGatewaySqlite.Buscar(pesquisa, null);
            return resultadoPesquisa;
        }

        public override bool PermiteAdicionar()
        {
            var podeCadastrarCliente = true;

            // Without an integration configuration, only PermitirAdicionar decides.
            if (Sessao.sessao.ConfiguracaoIntegracao != null)
            {
                podeCadastrarCliente &= Sessao.sessao.ConfiguracaoIntegracao.CadastrarClientes;
            }

            return podeCadastrarCliente && PermitirAdicionar;
        }

        public override bool PermiteEditar()
        {
            return false;
        }

        /// <summary>
        /// ultimoCliente must not be null. It returns false when no further rows exist, leaving
        /// RegistrosAtuais unchanged.
        /// </summary>
        public bool BuscarProximaPagina(string textoPesquisa, Cliente ultimoCliente)
        {
            var resultadoPesquisa = _clienteGatewaySqlite
                .Buscar(textoPesquisa, new DadosPaginacaoConsultaClientes(ultimoCliente.NomeOrdenavel, ultimoCliente.ID))
                .ToList();

            if (resultadoPesquisa.Any())
            {
                RegistrosAtuais.AddRange(resultadoPesquisa);
                return true;
            }

            return false;
        }
    }
}
